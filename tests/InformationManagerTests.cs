using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using InformationManager;
using Microsoft.Win32;
using Xunit;
using Manager = InformationManager.InformationManager;

namespace Tests
{
    // The vendor's web site, as the tests' own HTTP server on 127.0.0.1.
    sealed class Site : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, string> Pages = new Dictionary<string, string>();
        public readonly string Root;

        public Site()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string page;
                    context.Response.StatusCode = Pages.TryGetValue(context.Request.Url.AbsolutePath, out page) ? 200 : 404;
                    byte[] body = Encoding.UTF8.GetBytes(page ?? "");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // closed: the site is down
            }
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Close();
        }
    }

    // HOME, HKEY_LOCAL_MACHINE and the application data folder are the tests' own (tests.runsettings).
    public class InformationManagerTests : IDisposable
    {
        const string AppKey = @"SOFTWARE\DalleTia_Corp\LVNotificationChecker";
        static readonly string Today = DateTime.Now.ToString("yyyyMMdd");
        static readonly string Tomorrow = DateTime.Now.AddDays(1).ToString("yyyyMMdd");
        readonly Site site = new Site();

        public InformationManagerTests()
        {
            // A fresh user profile, with no result kept in the static fields.
            Registry.CurrentUser.DeleteSubKeyTree(AppKey, false);
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DalleTia_Corp");
            if (Directory.Exists(data))
                Directory.Delete(data, true);
            foreach (string name in new[] { "m_StrLimitedNews", "m_StrDictionaryUpdateUri", "m_StrTranslatorUpdateUri" })
                typeof(Manager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");

            // The installed products, as their installers leave them; LAW01 has no update number.
            string file = typeof(InformationManagerTests).Assembly.Location;
            Install(AppKey, "NewsURI", site.Root + "rss/", "InformationURI", site.Root + "online/win/");
            Install(@"SOFTWARE\DalleTia_Dic\ObveTor\Dic\0000005E", "DicID", 0x5e, "DicPath", file, "UpdateNo", 1);
            Install(@"SOFTWARE\DalleTia_Corp\Translator\TRANS01", "InstallPath", file, "UpdateNo", 3);
            Install(@"SOFTWARE\DalleTia_Corp\Law\LAW01", "InstallPath", file);

            site.Pages["/online/win/LVINFORMATION.xml"] = @"<DATA>
                <GROUP TYPE='DICTIONARY' ROOT='SOFTWARE\DalleTia_Dic\ObveTor\Dic'>
                  <ITEM ID='DIC' NAME='医学' CHILD='\0000005E' KEY='DicPath' OLDUPDATE='UpdateNo' LASTUPDATE='2' UPDATEURI='dic-update'/>
                  <ITEM ID='MISSING' NAME='未インストール' CHILD='\00000001' KEY='DicPath' OLDUPDATE='UpdateNo' LASTUPDATE='2' UPDATEURI='missing-update'/>
                </GROUP>
                <GROUP TYPE='TRANSLATION' ROOT='SOFTWARE\DalleTia_Corp\Translator'>
                  <ITEM ID='TRANS01' NAME='翻訳' CHILD='\TRANS01' KEY='InstallPath' OLDUPDATE='UpdateNo' LASTUPDATE='3' UPDATEURI='trans-update'/>
                </GROUP>
                <GROUP TYPE='LAW' ROOT='SOFTWARE\DalleTia_Corp\Law'>
                  <ITEM ID='LAW01' NAME='法令' CHILD='\LAW01' KEY='InstallPath' OLDUPDATE='UpdateNo' LASTUPDATE='2010' UPDATEURI='law-update'/>
                </GROUP></DATA>";
            site.Pages["/rss/lvNewsInforMation.xml"] = "<DATA><NEWS DATE='" + Today + "'/><NEWS DATE='" + Tomorrow + "'/>"
                + "<LIMITEDNEWS DATE='" + Today + "' ID='OTHER' NAME='other.html'/>"
                + "<LIMITEDNEWS DATE='" + Tomorrow + "' ID='DIC' NAME='later.html'/>"
                + "<LIMITEDNEWS DATE='" + Today + "' ID='OTHER,DIC' NAME='dic.html'/>"
                + "<NEWS DATE='" + Today + "'/></DATA>";
            site.Pages["/rss/lvLimitedNews/dic.html"] = "医学のお知らせ";
            site.Pages["/rss/lvLimitedNews/other.html"] = "other";
            site.Pages["/rss/lvLimitedNews/later.html"] = "later";
        }

        static void Install(string key, params object[] values)
        {
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
                for (int i = 0; i < values.Length; i += 2)
                    regKey.SetValue((string)values[i], values[i + 1]);
        }

        public void Dispose()
        {
            site.Dispose();
        }

        [Fact]
        public void NewsCountStopsAtLimitedNewsOfAnInstalledProduct()
        {
            // today's NEWS, then 2 for DIC's collaboration news; tomorrow's and the last NEWS are not counted
            Assert.Equal(3, new Manager().hasNewsUpdate());
        }

        [Fact]
        public void NewsUrisRecordTodayAsTheLastNewsCheck()
        {
            var manager = new Manager();
            Assert.Equal(site.Root + "rss/lvNews.html", manager.getNewsUri().ToString());
            Assert.Equal(0, manager.hasNewsUpdate());

            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(AppKey))
                regKey.DeleteValue("NewsLastDate");
            Assert.Equal(site.Root + "rss/lvLimitedNews/lvLimitedNews_Windows.html", manager.getLimitedNewsUri().ToString());
            Assert.Equal(0, manager.hasNewsUpdate());
        }

        [Fact]
        public void LimitedNewsDataHoldsPagesOfInstalledProductsUpToToday()
        {
            Assert.Equal("医学のお知らせ", new Manager().getLimitedNewsData());
        }

        [Fact]
        public void UpdateDataListsInstalledProducts()
        {
            Dictionary<string, UpdateInfoItem> items = new Manager().getUpdateData().Cast<UpdateInfoItem>().ToDictionary(item => item.AppName);
            Assert.Equal(new[] { "医学", "翻訳", "法令" }, items.Keys);
            UpdateInfoItem dic = items["医学"];
            Assert.Equal(new object[] { 1, 2, "新しいアップデートが見つかりました。", "サポートページからダウンロードする", "dic-update" },
                new object[] { dic.oldVersion, dic.newVersion, dic.comment, dic.linkText, dic.linkUrl });
            UpdateInfoItem translator = items["翻訳"];
            Assert.Equal(new object[] { 3, 3, "最新バージョンを利用中です。", "" },
                new object[] { translator.oldVersion, translator.newVersion, translator.comment, translator.linkUrl });
        }

        [Fact]
        public void DictionaryUpdateIsFoundByDicId()
        {
            var manager = new Manager();
            Assert.False(manager.hasDictionaryUpdate(0x5f));
            Assert.True(manager.hasDictionaryUpdate(0x5e));
            Assert.Equal("dic-update", manager.getDictionaryUpdateUri(0x5e));
        }

        [Fact]
        public void TranslatorUpdateIsFoundInTranslationAndLawGroups()
        {
            var manager = new Manager();
            Assert.False(manager.hasTranslatorUpdate("TRANS01"));
            // a law product without an update number counts as 2000
            Assert.Equal("law-update", manager.getTranslatorUpdateUri("LAW01"));
            Assert.True(manager.hasTranslatorUpdate("LAW01"));
        }

        [Theory]
        [InlineData(0, 1, 1, 2, true)]
        [InlineData(1, 0, 1, 2, true)]
        [InlineData(1, 1, 0, 3, false)]
        public void SavedFlagAtZeroTurnsItsCheckOff(byte limitedNews, byte news, byte updates, int newsCount, bool update)
        {
            byte[] state = { limitedNews, news, updates };
            new Manager().saveCheckerOptionState(state);

            var manager = new Manager();
            Assert.Equal(state, manager.loadCheckerOptionState());
            Assert.Equal(newsCount, manager.hasNewsUpdate());
            Assert.Equal(update, manager.hasDictionaryUpdate(0x5e));
            Assert.Equal(update, manager.hasTranslatorUpdate("LAW01"));
        }

        [Fact]
        public void SameDayTheCachedInformationAnswersWithTheSiteDown()
        {
            new Manager();
            site.Dispose();

            var manager = new Manager();
            Assert.Equal(3, manager.getUpdateData().Count);
            Assert.True(manager.hasDictionaryUpdate(0x5e));
        }

        [Fact]
        public void FirstUseOnAFreshProfileCachesTheInformation()
        {
            var manager = new Manager();
            Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DalleTia_Corp", "InformationManager", "_data.dat")));
            Assert.Equal(3, manager.getUpdateData().Count);
        }
    }
}
