using System;
using System.Windows.Forms;

namespace LMEDEJ12_Check
{
    public partial class Form1 : Form
    {
        // 1 = シリアル登録, 2 = シリアル依頼, 3 = シリアル参照, 4 = ページなし
        public static int iClick = 0;

        public Form1()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            iClick = 1;
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            iClick = 2;
            this.Close();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            iClick = 3;
            this.Close();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            iClick = 4;
            this.Close();
        }
    }
}
