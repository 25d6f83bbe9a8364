/*
 * Usage figures for one account, which the status command prints as user name and Used/Max.
 */
namespace SolvaVo.App.FreeSMS
{
    enum AccountStatisticsType
    {
        HanafosPersonal
    }

    class AccountStatistics
    {
        public AccountStatisticsType ServerType;
        public string UserName;
        public int Used;
        public int Max;
    }
}
