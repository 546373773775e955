using System;
using System.Windows.Forms;

namespace LMEDEJ12_Check
{
    public partial class html : Form
    {
        // ストアのページから受け取ったシリアル番号
        public static string Serial = "";

        public html(string url)
        {
            InitializeComponent();
            this.Text = url;
            webBrowser1.Navigate(url);
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlElement element = webBrowser1.Document.GetElementById("SerialNo");
            if (element != null && !String.IsNullOrEmpty(element.InnerText))
            {
                Serial = element.InnerText;
            }
        }
    }
}
