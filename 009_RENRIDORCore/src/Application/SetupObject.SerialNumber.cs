namespace RENRIDOR.Core.Application
{
    public partial class SetupObject
    {
        /// <summary>
        /// A serial number is valid when it is 12 digits in one of the ranges the remote
        /// SetSerialNumber command accepts (106000000000..106999999999, 500000000000..500999999999,
        /// bounds excluded).
        /// </summary>
        bool CheckSeriennummer(string _Seriennummer)
        {
            long sn;
            if (_Seriennummer == null || _Seriennummer.Length != 12 || !long.TryParse(_Seriennummer, out sn))
                return false;
            return (sn > 106000000000L && sn < 106999999999L) || (sn > 500000000000L && sn < 500999999999L);
        }
    }
}
