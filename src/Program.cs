/*
 * Command-line front end: Main checks the shape of the arguments, optionally sets a proxy, logs in
 * through the one ISMSProvider, then runs exactly one command and prints its result. For send,
 * SplitPages first cuts the text into pages sized by the provider's BytesPerPage. The exit code is
 * 0 on success, and 1 on bad arguments or on any exception, whose message goes to standard error.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SolvaVo.App.FreeSMS
{
    public class Program
    {
        static Program()
        {
            // Without this registration, Encoding.GetEncoding("EUC-KR") throws on .NET Core and
            // later, so it runs once before SplitPages can be used.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        // Splits a message into pages of at most bytesperpage bytes in EUC-KR, never cutting a character
        public static string[] SplitPages(string message, int bytesperpage)
        {
            Encoding korean=Encoding.GetEncoding("EUC-KR");
            List<string> pages=new List<string>();
            string page=string.Empty;
            foreach(char c in message)
            {
                // Greedy fill: a character that would push the page over the limit starts a new
                // page. With a limit of 80, 79 ASCII letters take 79 bytes; 가 would make 81, so
                // that page closes and 가나 (4 bytes) forms the second.
                if(korean.GetByteCount(page+c)>bytesperpage)
                {
                    pages.Add(page);
                    page=string.Empty;
                }
                page=page+c;
            }
            // This skips a trailing empty page, and an empty message gives an empty array.
            if(page.Length>0)
                pages.Add(page);
            return pages.ToArray();
        }

        public static int Main(string[] args)
        {
            ISMSProvider provider=new Hanafos();
            // -proxy takes the next argument as its URL, so the ID then sits at index 2; count is
            // the number of arguments after that prefix, for example 3 for "ID password status".
            int first=(args.Length>1 && args[0]=="-proxy") ? 2 : 0;
            int count=args.Length-first;
            string command=count>2 ? args[first+2] : string.Empty;
            // Because && binds tighter than ||, history and addressbook pass only when the
            // provider supports them; send needs exactly six arguments: ID, password, send, own
            // number, recipients and message.
            if(!(count==3 && (command=="status" || command=="history" && provider.SupportsHistory || command=="addressbook" && provider.SupportsAddressBook) || count==6 && command=="send"))
            {
                Console.Error.WriteLine("사용법: FreeSMS [-proxy URL] ID 비밀번호 status | send 내번호 받는번호 메시지 | history | addressbook");
                return 1;
            }

            try
            {
                // The proxy is set before Login, so it is already in place when Login runs.
                if(first==2)
                    provider.TheProxy=new System.Net.WebProxy(args[1]);
                provider.Login(args[first], args[first+1]);

                if(command=="status")
                {
                    AccountStatistics status=provider.GetStatus();
                    Console.WriteLine("{0}: {1} 님, {2}/{3} 건 사용", provider.Name, status.UserName, status.Used, status.Max);
                }
                else if(command=="send")
                {
                    SMS package=new SMS();
                    package.MyNumber=args[first+3];
                    package.Recipients=args[first+4].Split(',');
                    package.Pages=SplitPages(args[first+5], provider.BytesPerPage);
                    provider.Send(package);
                    Console.WriteLine("{0} 페이지를 보냈습니다.", package.Pages.Length);
                }
                else if(command=="history")
                {
                    foreach(SentHistory item in provider.GetHistories())
                    {
                        // DateTime.MinValue marks a row without a send time, and such a row prints
                        // a dash there.
                        string sent=item.Sent==DateTime.MinValue ? "-" : item.Sent.ToString("yyyy-MM-dd HH:mm:ss");
                        Console.WriteLine("{0} {1} {2} {3}", item.Status, sent, string.Join(",", item.Recipients), item.Message);
                    }
                }
                else
                {
                    foreach(Contact item in provider.GetAddressBook())
                        Console.WriteLine("{0} {1} {2} {3}", item.Group, item.Name, item.Tel, item.Handphone);
                }
            }
            catch(Exception e)
            {
                // Failures from login through to the command all end here; only the message is
                // printed, and the exit code is the same as for bad arguments.
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
    }
}
