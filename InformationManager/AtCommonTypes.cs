/*
 * Declares the query contract that InformationManager implements, and the record it builds for
 * each installed product found in the update listing. Exactly one record is built per product ID.
 */
namespace InformationManager
{
    public interface InformationManagerInterface
    {
        int hasNewsUpdate();

        bool hasDictionaryUpdate(int dictId);
        string getDictionaryUpdateUri(int dictId);

        bool hasTranslatorUpdate(string productId);
        string getTranslatorUpdateUri(string productId);
    }

    public class UpdateInfoItem
    {
        public string AppName = "";
        public string comment = "";
        public string linkText = "";
        public string linkUrl = "";
        public int oldVersion;
        public int newVersion;
        public int productId;
    } 
}
