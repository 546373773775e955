/*
 * Wraps registry access for the checker. Product data and server base URIs are read from
 * LocalMachine. Per-user check dates and option bytes are read and written under the same subkey
 * path in CurrentUser, which is created on first use. Each method opens a key into the shared
 * m_RegKey field, reads or writes it, then closes it. Today's date is captured once as a YYYYMMDD
 * integer and stays fixed for the life of the process.
 */
using System;
using Microsoft.Win32;

namespace InformationManager
{
    class RegistryHelper
    {
        const string m_AppKey = @"SOFTWARE\DalleTia_Corp\LVNotificationChecker";
        const string m_InfoDateKey = "InformationLastDate";
        const string m_InfoUriKey = "InformationURI";
        const string m_NewsDateKey = "NewsLastDate";
        const string m_NewsUriKey = "NewsURI";

        /// <summary>
        /// Holds only the key opened by the method currently running. No key stays open between
        /// calls.
        /// </summary>
        RegistryKey m_RegKey = null;

        const string m_CheckerOptionKey = "CheckerOptionState";
        //==============================================================
        // 現在の日時(YYYYMMDD)
        public static int m_DateTimeNow;

        static RegistryHelper()
        {
            DateTime time = DateTime.Now;
            // Year times 10000 plus month times 100 plus day keeps numeric order equal to calendar
            // order, so dates compare as plain integers.
            m_DateTimeNow = time.Year * 10000 + time.Month * 100 + time.Day;
        }
        //==============================================================

        public bool isExistKey(string key)
        {
            bool bReturn = false;

            m_RegKey = Registry.LocalMachine.OpenSubKey(key);
            if (m_RegKey != null)
            {
                bReturn = true;
                m_RegKey.Close();
            }

            return bReturn;
        }

        public int getIntValue(string rootKey, string valueKey)
        {
            int iReturn = 0;

            m_RegKey = Registry.LocalMachine.OpenSubKey(rootKey);
            if(m_RegKey != null)
            {
                // The cast needs a DWORD value, and any other registry type throws
                // InvalidCastException. A missing key or value gives 0.
                iReturn = (int)m_RegKey.GetValue(valueKey, 0);
                m_RegKey.Close();
            }

            return iReturn;
        }

        public string getStringValue(string rootKey, string valueKey)
        {
            string sReturn = "";

            m_RegKey = Registry.LocalMachine.OpenSubKey(rootKey);
            if(m_RegKey != null)
            {
                // The cast needs a string value. A missing key or value gives an empty string.
                sReturn = (string)m_RegKey.GetValue(valueKey, "");
                m_RegKey.Close();
            }

            return sReturn;
        }
        //================================================
        
        //お知らせ情報URI
        public string getNewsUri()
        {
            string sReturn = "";
            // Read-only open. Without this LocalMachine key the result is empty. The fallback base
            // is used only when the key exists but lacks the value.
            m_RegKey = Registry.LocalMachine.OpenSubKey(m_AppKey);
            if(m_RegKey != null)
            {
                sReturn = (string)m_RegKey.GetValue(m_NewsUriKey, "http://www.translation-vendor.example/rss/");
			    m_RegKey.Close();
            }

            return sReturn;
        }

        //申の検知日 (情報無い場合は０を返す)
        public int getNewsCheckDate()
        {
            int iReturn = 0;
            // CreateSubKey opens with write access and creates the per-user key if it is missing,
            // so a first run reads 0.
            m_RegKey = Registry.CurrentUser.CreateSubKey(m_AppKey);
            if(m_RegKey != null)
            {
                iReturn = (int)m_RegKey.GetValue(m_NewsDateKey, 0);
                m_RegKey.Close();
            }

            return iReturn;
        }

        public void refreshNewsCheckDate()
        {
            m_RegKey = Registry.CurrentUser.CreateSubKey(m_AppKey);
            if (m_RegKey != null)
            {
                // Stored as a DWORD, which matches the int cast in getNewsCheckDate.
                m_RegKey.SetValue(m_NewsDateKey, m_DateTimeNow);
                m_RegKey.Close();
            }
        }
        //================================================

        //情報情報URI
        public string getInformationUri()
        {
            string sReturn = "";
            m_RegKey = Registry.LocalMachine.OpenSubKey(m_AppKey);
            if(m_RegKey != null)
            {
                sReturn = (string)m_RegKey.GetValue(m_InfoUriKey, "http://www.translation-vendor.example/online/win/");
			    m_RegKey.Close();
            }

            return sReturn;
        }

        //情報の検知日 (情報無い場合は０を返す)
        public int getInformationCheckDate()
        {
            int iReturn = 0;
            m_RegKey = Registry.CurrentUser.CreateSubKey(m_AppKey);
            if(m_RegKey != null)
            {
                // Same rule as the news date: 0 when unset, which makes getInformationXmlReader
                // download on its next call.
                iReturn = (int)m_RegKey.GetValue(m_InfoDateKey, 0);
                m_RegKey.Close();
            }

            return iReturn;
        }

        public void refreshInformationCheckDate()
        {
            m_RegKey = Registry.CurrentUser.CreateSubKey(m_AppKey);
            if (m_RegKey != null)
            {
                m_RegKey.SetValue(m_InfoDateKey, m_DateTimeNow);
                m_RegKey.Close();
            }
        }
        //================================================

        public void saveCheckerOptionState(byte[] state)
        {
            // Null or short input is ignored silently. Bytes beyond the third are dropped.
            if(state == null || state.Length < 3)
                return;

            m_RegKey = Registry.CurrentUser.CreateSubKey(m_AppKey);
            if (m_RegKey != null)
            {
                byte[] value = new byte[3];
                value[0] = state[0];
                value[1] = state[1];
                value[2] = state[2];
                m_RegKey.SetValue(m_CheckerOptionKey, value);
                m_RegKey.Close();
            }
        }

        public byte[] loadCheckerOptionState()
        {
            // The default enables all three checks.
            byte[] value = new byte[3] { 1, 1, 1 };
            m_RegKey = Registry.CurrentUser.CreateSubKey(m_AppKey);
            if (m_RegKey != null)
            {
                byte[] recordValue = (byte[])m_RegKey.GetValue(m_CheckerOptionKey, null);
                // Stored arrays longer than three bytes are returned whole, and shorter ones fall
                // back to the default. A non-binary stored value makes the cast throw.
                if (recordValue != null && recordValue.Length >= 3)
                {
                    value = recordValue;
                }
                m_RegKey.Close();
            }

            return value;
        }
        //==============================================================

    }
}
