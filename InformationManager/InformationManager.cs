/*
 * Checks XML listings against products recorded in the registry to report dictionary, translator
 * and news updates. The constructor reads the three option bytes and parses the product listing,
 * filling m_UpdateList and m_IdHash. News lookups later match LIMITEDNEWS IDs against that hash,
 * so the constructor's load must come first. The product listing is cached as a local file and
 * refreshed at most once per day. The news listing is opened from the web on each use. Update URIs
 * and limited-news text live in static fields shared by all instances.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;

namespace InformationManager
{
    public class InformationManager : InformationManagerInterface
    {
        // ローカルフォルダパス
        const string m_LvFolderPath = "\\DalleTia_Corp";
        /// <summary>
        /// Folder names appended to the per-user application data path. The local listing copy sits
        /// in the second folder, which is inside the first.
        /// </summary>
        const string m_InfoFolderPath = "\\InformationManager";

        // LocalApplicationData内にあるパス
        string m_UserFolderPath = "";

        // 検知結果(ライブラリ内操作用)
        static string m_StrLimitedNews = "";
        /// <summary>
        /// These hold the last dictionary and translator query results and the ID each was computed
        /// for. The URI getters reuse them only when the ID matches and the URI is non-empty.
        /// </summary>
        static string m_StrDictionaryUpdateUri = "";
        static string m_StrTranslatorUpdateUri = "";
        static int m_DictionaryUpdateId = 0;
        static string m_TranslatorUpdateId = "";

        // ローカルパス
        const string m_DataFilePath = "\\_data.dat";

        // WebXML
        const string m_InfoXmlName = "LVINFORMATION.xml";
        const string m_NewsName = "lvNews.html";
        /// <summary>
        /// Appended to the news base URI from the registry with no separator added, so the base
        /// must already end with a slash.
        /// </summary>
        const string m_LimitedNewsName = "lvLimitedNews/lvLimitedNews_Windows.html";
        const string m_NewsInfoXmlName = "lvNewsInforMation.xml";

        // フルパス
        string m_InfoDataFullPath = "";

        // 通知リスト
        System.Collections.ArrayList m_UpdateList = new System.Collections.ArrayList();

        // チェック対象オプション
        byte [] m_CheckerOption = new byte[3];

        /// <summary>
        /// Every registry read and write, including the per-user check dates that gate downloads
        /// and news counts, goes through this helper.
        /// </summary>
        RegistryHelper m_RegHelper = new RegistryHelper();
        /// <summary>
        /// Keys are product IDs whose listing items became UpdateInfoItem entries, and values are
        /// always null. It blocks duplicate items and decides which LIMITEDNEWS entries apply.
        /// </summary>
        System.Collections.Hashtable m_IdHash = new System.Collections.Hashtable();

        //---------------------------------------------

        public InformationManager()
        {
            // ユーザー毎にファイルを出力を行うため。
            m_UserFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Full path of the local listing copy. getInformationXmlReader writes it and always
            // parses from it.
            m_InfoDataFullPath = m_UserFolderPath + m_LvFolderPath + m_InfoFolderPath + m_DataFilePath;
            // Always at least three bytes. Index 0 enables limited-news checks, 1 enables regular
            // news, and 2 enables dictionary and translator update checks.
            m_CheckerOption = loadCheckerOptionState();

            // May download the listing and create the local folders before filling m_UpdateList
            // and m_IdHash.
            loadInformationData();
        }

        ~InformationManager()
        {

        }
        /*内部ライブラリ呼び出し*/
        //お知らせ情報URI取得
        public Uri getNewsUri()
        {
            // Marks news as seen today. After that, hasNewsUpdate counts only entries dated after
            // today, and its upper bound of today excludes those, so it returns 0 until the date
            // changes.
            m_RegHelper.refreshNewsCheckDate();
            // If the registry helper returns an empty base, the bare file name is not an absolute
            // URI and the Uri constructor throws UriFormatException.
            return new Uri(m_RegHelper.getNewsUri() + m_NewsName);
        }

        //コラボお知らせ情報URI取得
        public Uri getLimitedNewsUri()
        {
            // Same side effect as getNewsUri: news counts read zero for the rest of the day.
            m_RegHelper.refreshNewsCheckDate();
            return new Uri(m_RegHelper.getNewsUri() + m_LimitedNewsName);
        }

        //コラボお知らせ取得 (情報がない場合は、新規にダウンロードを行う)
        public string getLimitedNewsData()
        {
            // Downloads only while the static buffer is empty. Once any text has been appended,
            // every instance gets that cached text.
            loadLimitedNewsData();
            return m_StrLimitedNews;
        }

        // コラボお知らせ情報取得
        private void loadLimitedNewsData()
        {
            // If no entry matches, the buffer stays empty, so every later call repeats the news
            // listing download.
            if(m_StrLimitedNews == "")
            {
                // Folder holding the page files that each entry's NAME attribute names.
                string strNewsUpdateArea = m_RegHelper.getNewsUri() + "lvLimitedNews/";

                WebClient request = new WebClient();
                StreamReader sr = null;

                // Null when the news listing cannot be opened. In that case nothing is appended.
                XmlTextReader reader = getNewsXmlReader();
                
                if (reader != null)
                {
                    while(reader.Read())
                    {
                        if(reader.NodeType == XmlNodeType.Element)
                        {
							switch (reader.LocalName)
							{ 
                                case "DATA":
                                    break;

                                case "NEWS":
                                    break;

                                case "LIMITEDNEWS":
                                    // DATE is a YYYYMMDD integer compared directly with today's
                                    // value. A missing or non-numeric attribute throws.
                                    int date = int.Parse(reader.GetAttribute("DATE"));
                                    string name = reader.GetAttribute("NAME");
                                    // ID holds a comma-separated list of product IDs, and one
                                    // installed match is enough.
                                    string [] idList = reader.GetAttribute("ID").Split(',');

                                    if(idList != null)
                                    {
                                        foreach(string idValue in idList)
                                        {
                                            // Future-dated entries are skipped. The break appends
                                            // each entry's page at most once, but several matching
                                            // entries each append their own page.
                                            if(m_IdHash.ContainsKey(idValue) == true && date <= RegistryHelper.m_DateTimeNow)
                                            {
                                                // Page text is decoded with the system's default
                                                // ANSI code page.
                                                sr = new StreamReader(request.OpenRead(strNewsUpdateArea + name), Encoding.Default);
                                                m_StrLimitedNews += sr.ReadToEnd();
                                                sr.Close();
                                                break;
                                            }
                                        }
                                    }
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    // Closing the reader also closes the response stream it was built on.
                    reader.Close();
                }
            }
        }
        //===========================================================================

        /*内部ライブラリ呼び出し*/
        //アップデート情報リスト取得 (情報がない場合は、新規にダウンロードを行う)
        public System.Collections.ArrayList getUpdateData()
        {
            // Reloads only when nothing has been found. IDs already in m_IdHash are skipped, so a
            // reload cannot duplicate entries.
            if(m_UpdateList.Count <= 0)
                loadInformationData();

            // Returns the live list, not a copy, so callers see and can change the manager's own
            // entries.
            return m_UpdateList;
        }

        //辞書アップデートURI
        public string getDictionaryUpdateUri(int dictId)
        {
            // Recomputes when the cached URI is empty or belongs to another dictionary. When no
            // update exists the URI stays empty, so each call rescans the listing.
            if(m_StrDictionaryUpdateUri == "" || m_DictionaryUpdateId != dictId)
                hasDictionaryUpdate(dictId);

            return m_StrDictionaryUpdateUri;
        }

        //辞書更新があるかどうかをチェック
        public bool hasDictionaryUpdate(int dictId)
        {
            bool bReturn = false;
            // Reset before any check, so a disabled option or a miss leaves getDictionaryUpdateUri
            // returning an empty string.
            m_StrDictionaryUpdateUri = "";
            m_DictionaryUpdateId = dictId;

            // Option byte 2 turns both dictionary and translator checks off.
            if(m_CheckerOption[2] == 0)
                return bReturn;

            XmlTextReader reader = getInformationXmlReader();

            if(reader != null)
            {
                string type = "";
                string parentDir = "";
                while(reader.Read())
                {
                    if(reader.NodeType == XmlNodeType.Element)
                    {
                        string childDir;
                        int iOldUpdateVer;
                        int iUpdateVer;

                       switch(reader.LocalName)
                        {
                            case "DATA":
                                break;

                            case "GROUP":
                                // GROUP attributes stay in effect for every following ITEM until
                                // the next GROUP element.
                                type = reader.GetAttribute("TYPE");
                                parentDir = reader.GetAttribute("ROOT");
                                break;

                            case "ITEM":
                                if (type == "DICTIONARY")
                                {
                                    // ROOT plus CHILD gives the LocalMachine registry path for
                                    // this product. A missing key or DicID value reads as 0.
                                    childDir = parentDir + reader.GetAttribute("CHILD");
                                    if (m_RegHelper.getIntValue(childDir, "DicID") == dictId)
                                    {
                                        // The registry value named by KEY holds a file path, and
                                        // the item counts as installed only if that file exists.
                                        string productInfoUri = m_RegHelper.getStringValue(childDir, reader.GetAttribute("KEY"));

                                        if (File.Exists(productInfoUri))
                                        {
                                            iOldUpdateVer = m_RegHelper.getIntValue(childDir, reader.GetAttribute("OLDUPDATE"));
                                            // A missing installed-version value is treated as
                                            // version 1. For example, LASTUPDATE 3 reports an
                                            // update, while LASTUPDATE 1 does not.
                                            if (iOldUpdateVer == 0)
                                                iOldUpdateVer = 1;

                                            iUpdateVer = Int32.Parse(reader.GetAttribute("LASTUPDATE"));

                                            if (iOldUpdateVer < iUpdateVer)
                                            {
                                                bReturn = true;
                                                // A later matching newer item overwrites the URI, so
                                                // the last one in document order wins.
                                                m_StrDictionaryUpdateUri = reader.GetAttribute("UPDATEURI");
                                            }
                                        }
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                reader.Close();
            }

            // True if any matching item was newer. The cached URI then belongs to the last such
            // item.
            return bReturn;
        }
        //=================================================================

        //翻訳アップデートURI
        public string getTranslatorUpdateUri(string productId)
        {
            // Same caching rule as getDictionaryUpdateUri: an empty result means every call
            // rescans, and a different productId forces a rescan.
            if(m_StrTranslatorUpdateUri == "" || m_TranslatorUpdateId != productId)
                hasTranslatorUpdate(productId);

            return m_StrTranslatorUpdateUri;
        }

        /*内部ライブラリ呼び出し*/
        //翻訳更新があるかどうかをチェック
        public bool hasTranslatorUpdate(string productId)
        {
            bool bReturn = false;
            m_StrTranslatorUpdateUri = "";
            m_TranslatorUpdateId = productId;

            if(m_CheckerOption[2] == 0)
                return bReturn;

            XmlTextReader reader = getInformationXmlReader();

            if(reader != null)
            {
                string type = "";
                string parentDir = "";
                while(reader.Read())
                {
                    string childDir;
                    string id;
                    string productInfoUri;

                    int iOldUpdateVer;
                    int iUpdateVer;

                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch(reader.LocalName)
                        {
                            case "DATA":
                                break;

                            case "GROUP":
                                type = reader.GetAttribute("TYPE");
                                parentDir = reader.GetAttribute("ROOT");
                                break;

                            case "ITEM":
                                if(type == "TRANSLATION")
                                {
                                    childDir = parentDir + reader.GetAttribute("CHILD");
                                    id = reader.GetAttribute("ID");
                                    // Items match on the ID attribute string, compared exactly and
                                    // case-sensitively.
                                    if(id == productId)
                                    {
	                                    productInfoUri = m_RegHelper.getStringValue(childDir, reader.GetAttribute("KEY"));

    	                                if(File.Exists(productInfoUri))
						                {
                                            iOldUpdateVer = m_RegHelper.getIntValue(childDir, reader.GetAttribute("OLDUPDATE"));
						                    if(iOldUpdateVer == 0)
						                        iOldUpdateVer = 1;
						                    
                                            iUpdateVer = Int32.Parse(reader.GetAttribute("LASTUPDATE"));

                                            if (iOldUpdateVer < iUpdateVer)
                                            {
                                                bReturn = true;
                                                m_StrTranslatorUpdateUri = reader.GetAttribute("UPDATEURI");
                                            }
                                        }
                                    }
                                }
                                else if(type == "LAW")
                                {
                                    childDir = parentDir + reader.GetAttribute("CHILD");
                                    id = reader.GetAttribute("ID");
                                    if(id == productId)
                                    {
	                                    productInfoUri = m_RegHelper.getStringValue(childDir, reader.GetAttribute("KEY"));

    	                                if(File.Exists(productInfoUri))
						                {
                                            iOldUpdateVer = m_RegHelper.getIntValue(childDir, reader.GetAttribute("OLDUPDATE"));
						                    // LAW items default a missing installed version to
						                    // 2000 instead of 1. So LASTUPDATE 2001 reports an
						                    // update, and 1999 does not.
						                    if(iOldUpdateVer == 0)
						                        iOldUpdateVer = 2000;
						                    
                                            iUpdateVer = Int32.Parse(reader.GetAttribute("LASTUPDATE"));

                                            if (iOldUpdateVer < iUpdateVer)
                                            {
                                                bReturn = true;
                                                m_StrTranslatorUpdateUri = reader.GetAttribute("UPDATEURI");
                                            }
                                        }
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                reader.Close();
            }

            return bReturn;
        }
        //==============================================================

        /*内部ライブラリ呼び出し*/
        //お知らせ更新があるかどうかをチェック
        public int hasNewsUpdate()
        {
            // The result adds 1 for each regular news entry newer than the last check. It adds 2
            // for the first matching limited entry, and scanning stops there. For example, two new
            // NEWS entries followed by a matching LIMITEDNEWS give 4, and NEWS entries after it
            // are not counted.
            int iReturn = 0;
            bool bLimitedCheckFlag = true;

            // The date news was last marked seen by getNewsUri or getLimitedNewsUri. It is 0 if
            // never set, so every past-dated entry counts.
            int lastResCheckDate = m_RegHelper.getNewsCheckDate();

            XmlTextReader reader = getNewsXmlReader();

            if (reader != null)
            {
                // Clearing the flag ends the scan right after the first qualifying limited entry.
                while (reader.Read() && bLimitedCheckFlag != false)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
						switch (reader.LocalName)
						{
							case "DATA":
								break;

							case "NEWS":                // お知らせ
								// continue moves on to the next XML node and skips the rest of
								// this case.
								if (m_CheckerOption[1] == 0)
									continue;

								int newDate = Int32.Parse(reader.GetAttribute("DATE"));
								// Counts entries after the last check up to and including today.
								// Future-dated entries wait until their day.
								if (newDate > lastResCheckDate && newDate <= RegistryHelper.m_DateTimeNow)
								{
									iReturn++;
								}
								break;

							case "LIMITEDNEWS":         // コラボ
								if (m_CheckerOption[0] == 0)
									continue;

								string[] idList = reader.GetAttribute("ID").Split(',');
								if (idList == null)
									continue;

								foreach (string id in idList)
								{
									// Only products found installed by loadInformationData are in
									// m_IdHash.
									if (m_IdHash.ContainsKey(id))
									{
										int limitedDate = Int32.Parse(reader.GetAttribute("DATE"));
										if (limitedDate > lastResCheckDate && limitedDate <= RegistryHelper.m_DateTimeNow)
										{
											iReturn += 2;
											bLimitedCheckFlag = false;
											break;
										}
									}
								}
								break;

							default:
								break;
						}
					}
                }
                reader.Close();
            }
            return iReturn;
        }

        //情報XMLリーダー取得
        private XmlTextReader getInformationXmlReader()
        {
            // isLocalDataExists runs first on every call and creates the folders, which the file
            // write below needs. A download happens when the file is missing or the stored check
            // date is before today, so normally once per day.
            if (isLocalDataExists() == false || m_RegHelper.getInformationCheckDate() < RegistryHelper.m_DateTimeNow)
            {
                // The date is stored before downloading. A failed download therefore still
                // suppresses retries until the next day, and the existing local copy, if any, is
                // parsed.
                m_RegHelper.refreshInformationCheckDate();
                string strWebpath = m_RegHelper.getInformationUri() + m_InfoXmlName;

                WebClient request = null;
                Stream resStream = null;
                try
                {
                    request = new WebClient();
		            resStream = request.OpenRead(strWebpath);
                }
                catch(Exception)
                {
                    // 取得できない場合は、ローカルのデータを使用する
                }

                if (resStream != null)
                {
                    StreamReader rsReader = new StreamReader(resStream);

                    // FileMode.Create replaces the previous copy entirely with the downloaded
                    // text.
                    StreamWriter info = new StreamWriter(new FileStream(m_InfoDataFullPath, FileMode.Create, FileAccess.Write));
                    info.Write(rsReader.ReadToEnd());
                    info.Flush();
                    info.Close();

                    rsReader.Close();
                }
            }

            try
            {
                // Always parses the local copy, whether or not a download happened. A missing file
                // ends in the catch, which returns null.
                XmlTextReader reader = new XmlTextReader(new FileStream(m_InfoDataFullPath, FileMode.Open, FileAccess.Read));
                // A null resolver keeps the reader from fetching external DTDs or entities that
                // the document references.
                reader.XmlResolver = null;
                return reader;
            }
            catch
            {
                return null;
            }
        }
        //==============================================================

        //お知らせXMLリーダー取得
        private XmlTextReader getNewsXmlReader()
        {
            // There is no local cache here, so each call opens a new web request.
            string strWebPath = m_RegHelper.getNewsUri() + m_NewsInfoXmlName;
            WebClient request = null;
            Stream resStream = null;
            try
            {
                request = new WebClient();
                resStream = request.OpenRead(strWebPath);
            }
            catch(Exception)
            {
                // Any network failure makes callers skip news processing entirely.
                return null;
            }
            
            if (resStream != null)
            {
                // The reader wraps the response stream, and callers release the stream by closing
                // the reader.
                XmlTextReader reader = new XmlTextReader(resStream);
                reader.XmlResolver = null;
                return reader;
            }
            return null;
        }

        /*内部処理*/
        private bool isLocalDataExists()
        {
            // Returns false if either folder had to be created or the data file is absent. It
            // creates missing folders as a side effect but never the file.
            bool bReturn = true;

            // フォルダの有無
            string strUseFolder = m_UserFolderPath + m_LvFolderPath;
            if (Directory.Exists(strUseFolder) == false)
            {
                Directory.CreateDirectory(strUseFolder);
                bReturn = false;
            }
            strUseFolder = strUseFolder + m_InfoFolderPath;
            if (Directory.Exists(strUseFolder) == false)
            {
                Directory.CreateDirectory(strUseFolder);
                bReturn = false;
            }

            // ファイルの有無
            strUseFolder = strUseFolder + m_DataFilePath;
            if (File.Exists(strUseFolder) == false)
            {
                bReturn = false;
            }

            return bReturn;
        }

        // 辞書＆翻訳情報の取得
        private void loadInformationData()
        {
            XmlTextReader reader = getInformationXmlReader();

            if (reader != null)
            {
                string parentDir = "";
                string type = "";

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string childDir;
                        string strProductInfoUri;
                        string id;
                        // Starts true, so items outside TRANSLATION groups are added whenever
                        // their product file exists.
                        bool bFlag = true;

                        switch (reader.LocalName)
                        {
                            case "DATA":
                                break;

                            case "GROUP":
                                parentDir = reader.GetAttribute("ROOT");
                                type = reader.GetAttribute("TYPE");
                                break;

                            case "ITEM":
                                {
                                    childDir = parentDir + reader.GetAttribute("CHILD");
                                    strProductInfoUri = m_RegHelper.getStringValue(childDir, reader.GetAttribute("KEY"));
                                    id = reader.GetAttribute("ID");
                                    // Only the first installed item for each ID becomes an entry;
                                    // later items with the same ID are ignored.
                                    if (File.Exists(strProductInfoUri) && m_IdHash.Contains(id) == false)
                                    {
                                        string strAppName = reader.GetAttribute("NAME");
                                        if (type.Equals("TRANSLATION"))
                                        {
                                            // Translation products keep a ProductInfo subkey under
                                            // ROOT plus the ID, and its ProductName value can
                                            // replace the display name.
                                            string strApHDir = parentDir + "\\" + id + "\\ProductInfo";
                                            if (id.StartsWith("KoryaV20P") && m_RegHelper.getStringValue(strApHDir, "ProductName").IndexOf("10カ国語") != -1 || m_RegHelper.getStringValue(strApHDir, "ProductName").IndexOf("900万＆10カ国") != -1)
                                            {
                                                // On this branch the entry is kept only if NAME
                                                // occurs as a substring of the fixed title string.
                                                if ("一発翻訳！10カ国語ワールドパック".IndexOf(reader.GetAttribute("NAME")) == -1)
                                                    bFlag = false;
                                                else
                                                    bFlag = true;
                                                // The display name becomes the text of ProductName
                                                // before its first space.
                                                strAppName = m_RegHelper.getStringValue(strApHDir, "ProductName").Split(' ')[0];
                                            }
                                            else  //LC
                                            {
                                                if (strAppName.IndexOf(reader.GetAttribute("NAME")) == -1)
                                                    bFlag = false;
                                                else
                                                    bFlag = true;                                           
                                            }
                                        }

                                        if (bFlag)
                                        {
                                            UpdateInfoItem itemUpdate = new UpdateInfoItem();

                                            itemUpdate.AppName = strAppName;
                                            // OLDUPDATE names a registry DWORD holding the
                                            // installed version. A missing value reads as 0 and
                                            // becomes 1 below.
                                            itemUpdate.oldVersion = m_RegHelper.getIntValue(childDir, reader.GetAttribute("OLDUPDATE"));
                                            itemUpdate.newVersion = Int32.Parse(reader.GetAttribute("LASTUPDATE"));
                                            if (itemUpdate.oldVersion == 0)
                                                itemUpdate.oldVersion = 1;

                                            // Comment 設定
                                            if (itemUpdate.oldVersion >= itemUpdate.newVersion)
                                            {
                                                itemUpdate.comment = "最新バージョンを利用中です。";
                                            }
                                            else if (itemUpdate.oldVersion < itemUpdate.newVersion)
                                            {
                                                itemUpdate.comment = "新しいアップデートが見つかりました。";
                                                itemUpdate.linkText = "サポートページからダウンロードする";
                                                itemUpdate.linkUrl = reader.GetAttribute("UPDATEURI");
                                            }

                                            m_UpdateList.Add(itemUpdate);
                                            // Registering the ID here both blocks duplicates and
                                            // enables limited-news matching for the product.
                                            m_IdHash.Add(id, null);
                                        }
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                reader.Close();
            }
        }

        public void saveCheckerOptionState(byte[] state)
        {
            // Only the first three bytes are stored, and shorter arrays are ignored.
            // m_CheckerOption is not updated, so only a new instance picks up the change.
            m_RegHelper.saveCheckerOptionState(state);
        }

        public byte[] loadCheckerOptionState()
        {
            // Returns all ones when no valid value is stored.
            return m_RegHelper.loadCheckerOptionState();
        }
    }
}
