using System;
using MWPHeaderParser;

namespace Example
{
    // Does the calling mail program's part: asks the library for import sources, sign-in tokens and credentials
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 0)
                Console.WriteLine(WebContacts.GetWebServiceChoise());
            else if (args[0] == "token" && args.Length == 3)
                Console.WriteLine(WebContacts.GetWebServiceToken(args[1], int.Parse(args[2])));
            else if (args[0] == "xoauth" && args.Length == 2)
                Console.WriteLine(yahoooauth2.GetUIToken("", args[1]));
            else
                Console.WriteLine("usage: Example.exe [token URL TYPE | xoauth EMAIL]");
        }
    }
}
