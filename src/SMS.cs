/*
 * A message to send: its pages from SplitPages, its comma-split recipients and the sender's
 * number.
 */
namespace SolvaVo.App.FreeSMS
{
    class SMS
    {
        public string[] Pages;
        public string[] Recipients;
        public string MyNumber;
    }
}
