/*
 * One history row; a Sent of DateTime.MinValue is printed as a dash.
 */
using System;

namespace SolvaVo.App.FreeSMS
{
    class SentHistory
    {
        public string Message;
        public string[] Recipients;
        public DateTime Sent;
        public string Status;
    }
}
