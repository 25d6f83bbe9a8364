// Stand-in for the maker's web library (SolvaVo.Library.Web): a form body, each value URL-encoded in the post's encoding.
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace SolvaVo.Library.Web
{
    class StringPost
    {
        Encoding TheEncoding;
        List<string> TheItems=new List<string>();

        public StringPost(Encoding encoding)
        {
            TheEncoding=encoding;
        }

        // Adds pairs that are already encoded
        public void AddRawItems(string items)
        {
            TheItems.Add(items);
        }

        public void AddItem(string name, string value)
        {
            TheItems.Add(name+"="+HttpUtility.UrlEncode(value, TheEncoding));
        }

        public void AddItem(string name, int value)
        {
            AddItem(name, value.ToString());
        }

        public override string ToString()
        {
            return string.Join("&", TheItems);
        }
    }
}
