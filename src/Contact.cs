/*
 * One address-book entry; the addressbook command prints its four fields space-separated, in the
 * order group, name, tel, handphone.
 */
namespace SolvaVo.App.FreeSMS
{
    class Contact
    {
        public string Group;
        public string Name;
        public string Tel;
        public string Handphone;

        public Contact(string group, string name, string tel, string handphone)
        {
            Group=group;
            Name=name;
            Tel=tel;
            Handphone=handphone;
        }
    }
}
