using System;
using System.Text;

namespace MWPHeaderParser
{
    class base64decode
    {
        public static String decode(String data)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(data));
            }
            catch (FormatException)
            {
                return "NONE";
            }
        }
    }
}
