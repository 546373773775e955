/*
 * Picks which serial page to open by checking an installed dictionary's registry entry, and asks
 * the user through Form1 when that entry is missing or fails any check. It then runs the html form
 * with the chosen page and stores the serial that form returns. Control runs once from top to
 * bottom: registry check, optional Form1 choice, page selection, html form, optional registry
 * write, then a process exit code. The static fields Form1.iClick and html.Serial carry each
 * form's result out after its Application.Run returns.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal; 

namespace LMEDEJ12_Check
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Each failed check below resets the status to 0, so a single mismatch sends the user
            // to Form1 instead of straight to registration.
            int miStatus = 0; 
            /*
             *  miStatus == 0 エラー
             *  miStatus == 1 登録
             *  miStatus == 2 依頼
             *  miStatus == 3 参照
             */
            RegistryKey RegKey1 = Registry.LocalMachine.OpenSubKey("Software\\DalleTia_Dic\\ObveTor\\Dic\\0000005E", false);
            if (RegKey1 == null)
            {
                miStatus = 0;
            }
            else  // 有料版 -> シリアル登録
            {
                // 辞書が正しくインストールされているか確認 
                miStatus = 1;
                // The null test comes first so a missing value never reaches the cast, but a value
                // stored as a non-integer type would still throw on the cast.
                if (RegKey1.GetValue("DicID") == null || (int)RegKey1.GetValue("DicID") != 0x5e)
                {
                    miStatus = 0;
                }

                if (RegKey1.GetValue("DicName") == null || (String)RegKey1.GetValue("DicName") != "医学英和大辞典第12版")
                {
                    miStatus = 0;
                }

                if (RegKey1.GetValue("DicPath") == null)
                {
                    miStatus = 0;
                }
                if (RegKey1.GetValue("DalleTiaDic") == null || (int)RegKey1.GetValue("DalleTiaDic") != 1)
                {
                    miStatus = 0;
                }
                RegKey1.Close();
            }
            if (miStatus == 0)
            {
                //シリアルNoフォーム
                	Application.EnableVisualStyles();
	                Application.SetCompatibleTextRenderingDefault(false);
	                Application.Run(new Form1());
                // An iClick outside 1 to 4 leaves miStatus at 0, which skips the html form and
                // ends with exit code 2.
                if (Form1.iClick == 1)
                {
                    miStatus = 1;
                }
                else if (Form1.iClick == 2)
                {
                    miStatus = 2;
                }
                else if (Form1.iClick == 3)
                {
                    miStatus = 3;
                }
                else if (Form1.iClick == 4)
                {
                    miStatus = 0;
                }
            }
            string pageUrl = "about:blank";
            if (miStatus != 0)
            {
                if (miStatus == 1)
                {  // シリアル登録
                    pageUrl = "http://store.example/DownloadStore/SerialRegister.aspx?c=NANMEJ12B&p=w";
                }
                else if (miStatus == 2)
                {  // シリアル依頼
                    pageUrl = "http://store.example/DownloadStore/SerialRequest.aspx?c=NANMEJ12B&p=w";
                }
                else if (miStatus == 3)
                {  // シリアル参照
                    pageUrl = "http://store.example/DownloadStore/SerialCheck.aspx?c=NANMEJ12B&p=w";
                }
            }
            bool hasSerial = false;
            if (miStatus != 0)
            {
                // The field is cleared before the run, so an empty string afterwards means the
                // html form set no serial.
                html.Serial = "";
                Application.Run(new html(pageUrl));
                String miSerial = html.Serial;
                if (miSerial != "")
                {
                    hasSerial = true;
                    WindowsIdentity winIdentity = WindowsIdentity.GetCurrent();
                    WindowsPrincipal winPrincipal = new WindowsPrincipal(winIdentity);
                    bool admin = winPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
                    // Only an administrator writes the key; otherwise the serial is not stored,
                    // yet hasSerial stays true and the exit code is still 1.
                    if (admin)
                    {
                        RegistryKey RegKey2 = Registry.LocalMachine.CreateSubKey("Software\\DalleTia_Dic\\ObveTor\\Dic\\0000005E");
                        // The serial is stored with one trailing space appended.
                        RegKey2.SetValue("SerialNo", miSerial + " ", RegistryValueKind.String);
                        RegKey2.Close();
                    }
                }
            }

            // Exit code 1 means a non-empty serial came back; 2 covers every other path, including
            // cancel and error.
            if (hasSerial) 
            {
                Environment.Exit(1);
            }
            else
            {
                Environment.Exit(2);
            }
        }
    }
}
