/*
 * An exception that carries a URL beside its message; Main's catch prints only the message.
 */
using System;

namespace SolvaVo.App.FreeSMS
{
    class UnexpectedServerResponseException : Exception
    {
        public string Url;

        public UnexpectedServerResponseException(string message, string url) : base(message)
        {
            Url=url;
        }
    }
}
