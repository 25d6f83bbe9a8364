/*
 * Sends text messages, reads the account's address book, sent history and remaining quota, and
 * logs in, all by driving a Korean SMS web site through a single web agent and scraping the HTML
 * it returns. Every operation follows the same pattern: point the agent at a URL with GoToNext,
 * optionally attach a form post as ThePostHandler, call SendRequestAndReadAllHtml, then walk the
 * text with IndexOf. Parsing uses two cursors: pos finds a known marker and jumps past it, and
 * prevpos marks where the value ends, usually the next '<'. All methods share the one agent, so
 * any state it keeps between requests is shared too.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SolvaVo.App.FreeSMS
{
    class Hanafos : ISMSProvider
    {
        /// <summary>
        /// The one agent used by every request; TheProxy reads and writes its proxy directly.
        /// </summary>
        SolvaVo.Library.Web.SWebAgent TheWebAgent;
        Encoding TheKoreanEncoding;

        //ISMSprovider interface members
        public Hanafos()
        {
            // EUC-KR is used both to decode responses in the agent and to encode every posted form
            // field.
            TheKoreanEncoding=Encoding.GetEncoding("EUC-KR");
            TheWebAgent = new SolvaVo.Library.Web.SWebAgent(TheKoreanEncoding);
        }

        public void ShowAboutDialog()
        {
        }

        public void ShowSettingsDialog()
        {
        }

        public System.Net.WebProxy TheProxy
        {
            get { return TheWebAgent.TheProxy; }
            set { TheWebAgent.TheProxy=value; }
        }

        public bool SupportsHistory { get { return true; } }

        /// <summary>
        /// Reported page size in bytes; Send posts each entry of package.Pages as given and never
        /// checks its length.
        /// </summary>
        public int BytesPerPage { get { return 80; } }

        public bool SupportsAddressBook { get { return true; } }

        public string Name { get { return "하나포스"; } }

        public Contact[] GetAddressBook()
        {
            TheWebAgent.GoToNext("http://msnzone.hanafos.com/mypage/xls.asp");

            string html=TheWebAgent.SendRequestAndReadAllHtml();

            // pos points just past the current marker and prevpos just past the extracted value,
            // so each search resumes after the previous field.
            int pos=0;
            int prevpos=0;
            List<Contact> ret=new List<Contact>();

            while(true)
            {
                // A record is four cells that all carry this same marker, read in the order group,
                // name, tel, handphone. Only a missing first cell ends the loop.
                pos=html.IndexOf("<td class=xl25 width=80 style='border-left:none;width:60pt'>", prevpos);
                if(pos<0)break;
                // Skipping the marker length lands on the cell text. For example, a cell whose
                // text is Friends followed by </td> yields "Friends", ending at the next '<'.
                pos=pos+"<td class=xl25 width=80 style='border-left:none;width:60pt'>".Length;
                prevpos=html.IndexOf("<", pos);
                string group=html.Substring(pos, prevpos-pos);

                pos=html.IndexOf("<td class=xl25 width=80 style='border-left:none;width:60pt'>", prevpos);
                pos=pos+"<td class=xl25 width=80 style='border-left:none;width:60pt'>".Length;
                prevpos=html.IndexOf("<", pos);
                string name=html.Substring(pos, prevpos-pos);

                pos=html.IndexOf("<td class=xl25 width=80 style='border-left:none;width:60pt'>", prevpos);
                pos=pos+"<td class=xl25 width=80 style='border-left:none;width:60pt'>".Length;
                prevpos=html.IndexOf("<", pos);
                string tel=html.Substring(pos, prevpos-pos);

                pos=html.IndexOf("<td class=xl25 width=80 style='border-left:none;width:60pt'>", prevpos);
                pos=pos+"<td class=xl25 width=80 style='border-left:none;width:60pt'>".Length;
                prevpos=html.IndexOf("<", pos);
                string handphone=html.Substring(pos, prevpos-pos);

                Contact item=new Contact(group, name, tel, handphone);
                ret.Add(item);
            }

            return ret.ToArray();
        }

        public SentHistory[] GetHistories()
        {
            // Dates on the history page are parsed with Korean culture rules instead of the
            // machine's current culture.
            System.Globalization.CultureInfo kor=new System.Globalization.CultureInfo("ko-KR");

            TheWebAgent.GoToNext("http://smszone.hanafos.com/MyPage/SMS_List_Details_pop.asp");

            string html=TheWebAgent.SendRequestAndReadAllHtml();

            int pos=0;
            int prevpos=0;
            List<SentHistory> ret=new List<SentHistory>();

            while(true)
            {
                // On the first history page, each entry starts at a textarea-style wrap="hard">
                // marker, which holds the message body.
                pos=html.IndexOf("wrap=\"hard\">", prevpos);
                if(pos==-1)
                    break;
                pos=pos+"wrap=\"hard\">".Length;
                prevpos=html.IndexOf("<", pos);
                string message=html.Substring(pos, prevpos-pos);

                // The recipient is the text right after the tag that contains "checkbox", so the
                // first '>' after that word ends the tag.
                pos=html.IndexOf("checkbox", prevpos);
                pos=html.IndexOf(">", pos);
                pos=pos+">".Length;
                prevpos=html.IndexOf("<", pos);
                string torecipients=html.Substring(pos, prevpos-pos);

                // The send time sits in the element marked by the colour value #D83D00 and is
                // parsed with the ko-KR culture.
                pos=html.IndexOf("#D83D00\">", prevpos);
                pos=pos+"#D83D00\">".Length;
                prevpos=html.IndexOf("<", pos);
                string date=html.Substring(pos, prevpos-pos);

                SentHistory item=new SentHistory();
                item.Message=message;
                // The whole recipient cell is kept as one string and is not split into separate
                // numbers.
                item.Recipients=new string[] { torecipients };
                item.Sent=DateTime.Parse(date, kor);
                // Every entry from this page gets the same fixed status text, because the page
                // itself decides which status applies.
                item.Status="성공";
                ret.Add(item);
            }

            // The second page is parsed the same way but has no date field, so Sent stays at its
            // default, and every entry gets the other fixed status.
            TheWebAgent.GoToNext("http://smszone.hanafos.com/MyPage/SMS_List_Details2_pop.asp");

            html=TheWebAgent.SendRequestAndReadAllHtml();

            pos=0;
            prevpos=0;

            while(true)
            {
                pos=html.IndexOf("wrap=\"hard\">", prevpos);
                if(pos==-1)
                    break;
                pos=pos+"wrap=\"hard\">".Length;
                prevpos=html.IndexOf("<", pos);
                string message=html.Substring(pos, prevpos-pos);

                pos=html.IndexOf("checkbox", prevpos);
                pos=html.IndexOf(">", pos);
                pos=pos+">".Length;
                prevpos=html.IndexOf("<", pos);
                string torecipients=html.Substring(pos, prevpos-pos);

                SentHistory item=new SentHistory();
                item.Message=message;
                item.Recipients=new string[] { torecipients };
                item.Status="실패";
                ret.Add(item);
            }

            return ret.ToArray();
        }

        public void Login(string id, string password)
        {
            TheWebAgent.GoToNext("http://xlogon.hanafos.com/signup/proc.asp");
            SolvaVo.Library.Web.StringPost postitems=new SolvaVo.Library.Web.StringPost(TheKoreanEncoding);
            // These fields are already URL-encoded and go in raw, while userid and passwd go
            // through AddItem with the Korean encoding.
            postitems.AddRawItems("redir=http%3A%2F%2Fsmszone.hanafos.com%2Fdefault_msg.asp%26ispopup%3D0&isencrypted=no&AutoFlag=0");
            postitems.AddItem("userid", id);
            postitems.AddItem("passwd", password);
            TheWebAgent.ThePostHandler=postitems;
            string html=TheWebAgent.SendRequestAndReadAllHtml();

            // If the response still contains the login page's title text, the login is treated as
            // rejected and an exception is thrown.
            if(html.Contains("하나포스 로그인"))
                throw new Exception("로그인할 수 없습니다. ID, 비밀 번호를 확인하십시오.");
        }

        public AccountStatistics GetStatus()
        {
            TheWebAgent.GoToNext("http://smszone.hanafos.com/default.asp");
            string html=TheWebAgent.SendRequestAndReadAllHtml();

            int pos=0;
            int prevpos=0;
            string name=string.Empty;
            int max=0;
            string remaining=string.Empty;

            try
            {
                // The user name runs from this strong tag up to the first space, not up to the
                // next tag.
                pos=html.IndexOf("<td width=\"150\" height=\"22\"><strong>");
                pos=pos+"<td width=\"150\" height=\"22\"><strong>".Length;
                prevpos=html.IndexOf(" ", pos);
                name=html.Substring(pos, prevpos-pos);

                pos=html.IndexOf("<b> ", prevpos);
                pos=pos+"<b> ".Length;
                prevpos=html.IndexOf("<", pos);
                string type=html.Substring(pos, prevpos-pos);

                // The quota depends on the membership type text. For example, one type gives 50,
                // the type matched last gives 0, and an unrecognised type falls back to 10.
                if(type=="하나버드") max=100;
                else if(type=="플래티넘") max=100;
                else if(type=="골드") max=50;
                else if(type=="실버") max=50;
                else if(type=="일반") max=50;
                else if(type=="온라인") max=0;
                else max=10;

                // The remaining count is the text after the first ": <b>" that follows the type.
                pos=html.IndexOf(": <b>", prevpos);
                pos=pos+": <b>".Length;
                prevpos=html.IndexOf("<", pos);
                remaining=html.Substring(pos, prevpos-pos);
            }
            catch(Exception e)
            {
                // Any failure while cutting strings, such as Substring on a missing marker, is
                // rethrown with the page URL attached.
                throw new UnexpectedServerResponseException(e.Message, "http://smszone.hanafos.com/default.asp");
            }

            AccountStatistics ret=new AccountStatistics();
            ret.ServerType=AccountStatisticsType.HanafosPersonal;
            ret.UserName=name;
            int basic_send_remaining=int.Parse(remaining);
            // If the site reports more left than the table allows, max is raised so Used never
            // goes negative. For example, max 50 and remaining 60 gives Max 60 and Used 0, while
            // remaining 20 gives Used 30.
            if(basic_send_remaining>max)
                max=basic_send_remaining;
            ret.Used=max-basic_send_remaining;
            ret.Max=max;
            return ret;
        }

        public void Send(SMS package)
        {
            // Each page is a separate POST carrying the same recipients and sender.
            for(int x=0; x<package.Pages.Length; x++)
            {
                TheWebAgent.GoToNext("http://smszone.hanafos.com/sending/SMS_process.asp");
                SolvaVo.Library.Web.StringPost postheader=new SolvaVo.Library.Web.StringPost(TheKoreanEncoding);
                postheader.AddItem("Msg", package.Pages[x]);
                postheader.AddItem("EmoIdx", 0);
                postheader.AddItem("SendLenCount", 1);
                // Hyphens are removed and the list is padded with commas to 30 slots. For example,
                // 3 recipients give 2 separating commas plus 27 more. More than 30 recipients
                // makes the count negative, and the string constructor throws.
                postheader.AddItem("var_ToNumList", string.Join(",", package.Recipients).Replace("-", "")+new string(',', 30-package.Recipients.Length));
                postheader.AddItem("var_FromNum", package.MyNumber.Replace("-", ""));
                postheader.AddItem("var_Reserved", "F");
                postheader.AddItem("ReserveTime", "2008-02-29 01:44:00");
                postheader.AddItem("aCHK", "ok");
                postheader.AddItem("Cplmi", 0);
                postheader.AddItem("vurl", 103);
                TheWebAgent.ThePostHandler=postheader;
                TheWebAgent.SendRequestAndReadAllHtml();
                // There is a one-second pause between consecutive pages but none after the last
                // one.
                if(x!=package.Pages.Length-1)
                    System.Threading.Thread.Sleep(1000);
            }
        }
    }
}
