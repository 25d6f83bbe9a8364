// Stand-in for the maker's web library (SolvaVo.Library.Web), which can't be had here:
// real HTTP through HttpWebRequest, one CookieContainer for every host, and the proxy when one is set.
using System.IO;
using System.Net;
using System.Text;

namespace SolvaVo.Library.Web
{
    class SWebAgent
    {
        public WebProxy TheProxy;
        public StringPost ThePostHandler;
        Encoding TheEncoding;
        CookieContainer TheCookies=new CookieContainer();
        string TheNextUrl;

        public SWebAgent(Encoding encoding)
        {
            TheEncoding=encoding;
        }

        // Makes url the next request: a GET, unless ThePostHandler is set after this
        public void GoToNext(string url)
        {
            TheNextUrl=url;
            ThePostHandler=null;
        }

        public string SendRequestAndReadAllHtml()
        {
            HttpWebRequest request=(HttpWebRequest)WebRequest.Create(TheNextUrl);
            request.CookieContainer=TheCookies;
            if(TheProxy!=null)
                request.Proxy=TheProxy;
            if(ThePostHandler!=null)
            {
                byte[] body=Encoding.ASCII.GetBytes(ThePostHandler.ToString());
                request.Method="POST";
                request.ContentType="application/x-www-form-urlencoded";
                using(Stream stream=request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            using(WebResponse response=request.GetResponse())
            using(StreamReader reader=new StreamReader(response.GetResponseStream(), TheEncoding))
                return reader.ReadToEnd();
        }
    }
}
