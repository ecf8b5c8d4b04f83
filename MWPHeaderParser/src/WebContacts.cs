using System;

namespace MWPHeaderParser
{
    public class WebContacts
    {
        public static String token = "";

        public static String GetWebServiceChoise()
        {
            String ret = "";

            MWPWebContactsChoise dlt = new MWPWebContactsChoise();

            string MWPWebContactsChoise_Caption, label1, button1, button2,
                GoogleCheckbox, YahooCheckbox, iCloudCheckbox, OutlookCheckbox, MyEmailProgramCheckbox, TxtCsvCheckBox;

            MWPWebContactsChoise_Caption = label1 = button1 = button2 =
                GoogleCheckbox = YahooCheckbox = iCloudCheckbox = OutlookCheckbox = MyEmailProgramCheckbox = TxtCsvCheckBox = null;

            if (Languages.loadLanguage())
            {
                MWPWebContactsChoise_Caption = Languages.FindLanguageString("Language/MWPWebContactsChoise/Caption/@Text");
                label1 = Languages.FindLanguageString("Language/MWPWebContactsChoise/Label1/@Text");
                button1 = Languages.FindLanguageString("Language/MWPWebContactsChoise/Button1/@Text");
                button2 = Languages.FindLanguageString("Language/MWPWebContactsChoise/Button2/@Text");
                GoogleCheckbox = Languages.FindLanguageString("Language/MWPWebContactsChoise/GoogleCheckbox/@Text");
                YahooCheckbox = Languages.FindLanguageString("Language/MWPWebContactsChoise/YahooCheckbox/@Text");
                iCloudCheckbox = Languages.FindLanguageString("Language/MWPWebContactsChoise/iCloudCheckbox/@Text");
                OutlookCheckbox = Languages.FindLanguageString("Language/MWPWebContactsChoise/OutlookCheckbox/@Text");
                MyEmailProgramCheckbox = Languages.FindLanguageString("Language/MWPWebContactsChoise/MyEmailProgramCheckBox/@Text");
                TxtCsvCheckBox = Languages.FindLanguageString("Language/MWPWebContactsChoise/TxtCsvCheckBox/@Text");
            }
            if (MWPWebContactsChoise_Caption != null)
                dlt.Text = MWPWebContactsChoise_Caption;
            if (label1 != null)
                dlt.label1.Text = label1;
            if (button1 != null)
                dlt.button1.Text = button1;
            if (button2 != null)
                dlt.button2.Text = button2;
            if (GoogleCheckbox != null)
                dlt.GoogleCheckbox.Text = GoogleCheckbox;
            if (YahooCheckbox != null)
                dlt.YahooCheckbox.Text = YahooCheckbox;
            if (iCloudCheckbox != null)
                dlt.iCloudCheckbox.Text = iCloudCheckbox;
            if (OutlookCheckbox != null)
                dlt.OutlookCheckbox.Text = OutlookCheckbox;
            if (MyEmailProgramCheckbox != null)
                dlt.MyEmailProgramCheckbox.Text = MyEmailProgramCheckbox;
            if (TxtCsvCheckBox != null)
                dlt.csvCheckBox.Text = TxtCsvCheckBox;

            dlt.TopMost = true;
            dlt.ShowIcon = false;
            dlt.ShowInTaskbar = false;
            if (dlt.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (dlt.GoogleCheckbox.Checked)
                    ret = ret + "1";
                else
                    ret = ret + "0";
                if (dlt.OutlookCheckbox.Checked)
                    ret = ret + "1";
                else
                    ret = ret + "0";
                if (dlt.YahooCheckbox.Checked)
                    ret = ret + "1";
                else
                    ret = ret + "0";
                if (dlt.iCloudCheckbox.Checked)
                    ret = ret + "1";
                else
                    ret = ret + "0";
                if (dlt.MyEmailProgramCheckbox.Checked)
                    ret = ret + "1";
                else
                    ret = ret + "0";
                if (dlt.csvCheckBox.Checked)
                    ret = ret + "1";
                else
                    ret = ret + "0";
            }
            else
                ret = "000000";
            dlt.Dispose();
            return ret;
        }

        static void WebServiceThreadProc(Object param)
        {
            try
            {
                string parambuf = (string)param;
                string first_url = "";
                string service_type = "";
                int pos1 = -1;
                pos1 = parambuf.IndexOf("|");
                if ((pos1 >= 0) && (pos1 < parambuf.Length))
                {
                    first_url = parambuf.Substring(0, pos1);
                    service_type = parambuf.Substring(pos1 + 1, parambuf.Length - pos1 - 1);
                }
                else
                    return;

                MWPWebContactsAuth dlt = new MWPWebContactsAuth();
                MWPWebContactsYAuth dltY = new MWPWebContactsYAuth();

                string MWPWebContactsAuth_Caption, label1, label2, label3, label4,
                    button1, button2, Label1_YOAUTH, btn_YOK;

                MWPWebContactsAuth_Caption = label1 = label2 = label3 = label4 = button1 = button2 = Label1_YOAUTH = btn_YOK = null;

                if (Languages.loadLanguage())
                {
                    MWPWebContactsAuth_Caption = Languages.FindLanguageString("Language/MWPWebContactsAuth/Caption/@Text");
                    label1 = Languages.FindLanguageString("Language/MWPWebContactsAuth/Label1/@Text");
                    label2 = Languages.FindLanguageString("Language/MWPWebContactsAuth/Label2/@Text");
                    label3 = Languages.FindLanguageString("Language/MWPWebContactsAuth/Label3/@Text");
                    label4 = Languages.FindLanguageString("Language/MWPWebContactsAuth/Label4/@Text");
                    button1 = Languages.FindLanguageString("Language/MWPWebContactsAuth/Button1/@Text");
                    button2 = Languages.FindLanguageString("Language/MWPWebContactsAuth/Button2/@Text");
                    Label1_YOAUTH = Languages.FindLanguageString("Language/MWPWebYOAUTH/Label1/@Text");
                    btn_YOK = Languages.FindLanguageString("Language/MWPWebYOAUTH/btnOK/@Text");
                }
                dlt.TopMost = true;
                dlt.ShowIcon = false;
                dlt.ShowInTaskbar = false;
                dltY.TopMost = true;
                dltY.ShowIcon = false;
                dltY.ShowInTaskbar = false;

                if (MWPWebContactsAuth_Caption != null)
                {
                    dlt.Text = MWPWebContactsAuth_Caption;
                    dltY.Text = MWPWebContactsAuth_Caption;
                    if (Label1_YOAUTH != null)
                        dltY.label1.Text = Label1_YOAUTH;
                    if (btn_YOK != null)
                        dltY.BtnOK.Text = btn_YOK;
                }
                if (label1 != null)
                    dlt.label1.Text = label1;
                if (label2 != null)
                    dlt.label2.Text = label2;
                if (label3 != null)
                    dlt.label3.Text = label3;
                if (label4 != null)
                    dlt.label4.Text = label4;
                if (button1 != null)
                    dlt.button1.Text = button1;
                if (button2 != null)
                    dlt.button2.Text = button2;

                if (service_type == "0")
                    dlt.ServiceType = 0; // Google
                if (service_type == "1")
                    dlt.ServiceType = 1; // MS Outlook/Live
                if (service_type == "2")
                    dlt.ServiceType = 2; // Yahoo!
                if (service_type == "3")
                    dlt.ServiceType = 3; // Apple iCloud
                if (dlt.ServiceType == 3)
                {
                    dlt.SwitchToiCloudAuth();
                    if (dlt.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        token = dlt.textBox1.Text.Trim() + "|" + dlt.textBox2.Text.Trim();
                    }
                }
                else
                {
                    if (dlt.ServiceType == 0)
                        dlt.doGLogout();
                    if (dlt.ServiceType == 1)
                        dlt.doOLogout();
                    if (dlt.ServiceType == 2)
                    {
                        dltY.doYLogout();
                        dltY.Url = first_url;
                        dltY.ShowDialog();
                        if (dltY.code != "")
                        {
                            token = dltY.code;
                        }
                    }
                    if (dlt.ServiceType != 2)
                    {
                        dlt.Url = first_url;
                        dlt.ShowDialog();
                        if (dlt.token != "")
                        {
                            token = dlt.token;
                        }
                    }
                }
                dlt.Dispose();
                dltY.Dispose();
            }
            catch (Exception err)
            {
                return;
            }
        }

        public static String GetWebServiceToken(String Url, int ServiceType)
        {
            token = "";
            System.Threading.Thread t =
                new System.Threading.Thread(WebServiceThreadProc);
            t.SetApartmentState(System.Threading.ApartmentState.STA);
            t.Start(Url + "|" + ServiceType.ToString());
            t.Join();
            return token;
        }
    }
}
