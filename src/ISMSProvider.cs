/*
 * Contract for one SMS web service: Main sets TheProxy, calls Login, then runs one operation. The
 * Supports flags decide whether history and addressbook are accepted, and BytesPerPage sets the
 * page size.
 */
namespace SolvaVo.App.FreeSMS
{
    interface ISMSProvider
    {
        void ShowAboutDialog();
        void ShowSettingsDialog();
        System.Net.WebProxy TheProxy { get; set; }
        bool SupportsHistory { get; }
        int BytesPerPage { get; }
        bool SupportsAddressBook { get; }
        string Name { get; }
        Contact[] GetAddressBook();
        SentHistory[] GetHistories();
        void Login(string id, string password);
        AccountStatistics GetStatus();
        void Send(SMS package);
    }
}
