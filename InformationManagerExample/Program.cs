using System;
using InformationManager;

namespace InformationManagerExample
{
    // InformationManager の各機能を呼び出して結果を表示する例
    static class Program
    {
        static void Main()
        {
            var manager = new InformationManager.InformationManager();

            Console.WriteLine("hasNewsUpdate: " + manager.hasNewsUpdate());
            Console.WriteLine("getLimitedNewsData: " + manager.getLimitedNewsData());
            foreach (UpdateInfoItem item in manager.getUpdateData())
            {
                Console.WriteLine("getUpdateData: " + item.AppName + " " + item.oldVersion + " -> " + item.newVersion + " " + item.comment + " " + item.linkText + " " + item.linkUrl);
            }
            Console.WriteLine("hasDictionaryUpdate(0x5e): " + manager.hasDictionaryUpdate(0x5e) + " " + manager.getDictionaryUpdateUri(0x5e));
            Console.WriteLine("hasTranslatorUpdate(TRANS01): " + manager.hasTranslatorUpdate("TRANS01") + " " + manager.getTranslatorUpdateUri("TRANS01"));
            byte[] state = manager.loadCheckerOptionState();
            manager.saveCheckerOptionState(state);
            Console.WriteLine("loadCheckerOptionState: " + string.Join(",", state));
            Console.WriteLine("getNewsUri: " + manager.getNewsUri());
            Console.WriteLine("getLimitedNewsUri: " + manager.getLimitedNewsUri());
            Console.WriteLine("hasNewsUpdate: " + manager.hasNewsUpdate());
        }
    }
}
