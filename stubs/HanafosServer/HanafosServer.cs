// Stand-in for the Hanafos web site (xlogon, smszone and msnzone.hanafos.com), which can't be reached here:
// one account from a file, kept in memory, and the pages that the provider reads, reached through its proxy setting.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace SolvaVo.Stubs
{
    public class HanafosServer
    {
        HttpListener TheListener=new HttpListener();
        Encoding TheKoreanEncoding;
        string[] TheAccount;
        string TheContacts=string.Empty;
        StringBuilder TheSent=new StringBuilder();
        StringBuilder TheFailed=new StringBuilder();
        string TheSession="session="+Guid.NewGuid().ToString("N");

        // HanafosServer PORT ACCOUNTFILE; serves until it is ended
        public static void Main(string[] args)
        {
            new HanafosServer().Start(int.Parse(args[0]), args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        // The account file: id,password,name,grade,remaining, then a contact a line: group,name,tel,handphone
        public void Start(int port, string accountfile)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            TheKoreanEncoding=Encoding.GetEncoding("EUC-KR");
            string[] lines=File.ReadAllLines(accountfile);
            TheAccount=lines[0].Split(',');
            for(int x=1; x<lines.Length; x++)
            {
                foreach(string value in lines[x].Split(','))
                    TheContacts=TheContacts+"<td class=xl25 width=80 style='border-left:none;width:60pt'>"+value+"</td>";
            }
            TheListener.Prefixes.Add("http://+:"+port+"/");
            TheListener.Start();
            new Thread(Serve) { IsBackground=true }.Start();
        }

        public void Stop()
        {
            TheListener.Close();
        }

        void Serve()
        {
            while(TheListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context=TheListener.GetContext();
                }
                catch(Exception)
                {
                    return;
                }
                string body=new StreamReader(context.Request.InputStream, Encoding.ASCII).ReadToEnd();
                NameValueCollection form=HttpUtility.ParseQueryString(body, TheKoreanEncoding);
                string path=context.Request.Url.AbsolutePath;
                string page="<html><title>하나포스 로그인</title></html>";
                if(path=="/signup/proc.asp" && form["userid"]==TheAccount[0] && form["passwd"]==TheAccount[1])
                {
                    context.Response.AppendHeader("Set-Cookie", TheSession+"; domain=.hanafos.com; path=/");
                    page="<html>"+TheAccount[2]+" 님</html>";
                }
                else if(!(context.Request.Headers["Cookie"] ?? string.Empty).Contains(TheSession))
                {
                    // without the session cookie, every page is the login page
                }
                else if(path=="/default.asp")
                    page="<td width=\"150\" height=\"22\"><strong>"+TheAccount[2]+" 님</strong></td><td>등급 <b> "+TheAccount[3]+"</b></td><td>남은 건수 : <b>"+TheAccount[4]+"</b></td>";
                else if(path=="/mypage/xls.asp")
                    page="<table><tr>"+TheContacts+"</tr></table>";
                else if(path=="/MyPage/SMS_List_Details_pop.asp")
                    page=TheSent.ToString();
                else if(path=="/MyPage/SMS_List_Details2_pop.asp")
                    page=TheFailed.ToString();
                else if(path=="/sending/SMS_process.asp")
                {
                    foreach(string number in form["var_ToNumList"].Split(',', StringSplitOptions.RemoveEmptyEntries))
                    {
                        string sent="<textarea wrap=\"hard\">"+form["Msg"]+"</textarea><input type=\"checkbox\">"+number+"</td>";
                        int remaining=int.Parse(TheAccount[4]);
                        if(remaining>0)
                        {
                            TheAccount[4]=(remaining-1).ToString();
                            TheSent.Append(sent+"<font color=\"#D83D00\">"+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"</font>");
                        }
                        else
                            TheFailed.Append(sent);
                    }
                    page="<html>전송되었습니다.</html>";
                }
                byte[] bytes=TheKoreanEncoding.GetBytes(page);
                context.Response.ContentType="text/html; charset=euc-kr";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
