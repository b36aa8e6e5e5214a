/*
 * Maps the error code of a booking result to a resource text looked up by a key built from the
 * code. Unlike the base class, it never falls back to the carried ErrorText.
 */
using GlobaleDefinitionen;
using ElvoNex;
using ElvoNex.Resourcen;

namespace ElvoNex.Datenzugriff
{
    public class ErrorCodeUebersetzerFilialverschiebung : ErrorCodeUebersetzer
    {
        public override string Uebersetze(ServerParameter serverParameter, BuchungsrueckgabewertErrorCode rueckgabeWert)
        {
            return _Uebersetze(rueckgabeWert.ErrorCode);
        }

        /// <summary>
        /// Only seven codes have a resource key; any other code returns null.
        /// </summary>
        private string _Uebersetze(byte errorCode)
        {
            switch (errorCode)
            {
                case 5: return StaticsResourcen.Resourcen["Filialverschiebung_ErrorCode_05"];
                case 12: return StaticsResourcen.Resourcen["Filialverschiebung_ErrorCode_12"];
                case 13: return StaticsResourcen.Resourcen["Filialverschiebung_ErrorCode_13"];
                case 21: return StaticsResourcen.Resourcen["Filialverschiebung_ErrorCode_21"];
                case 22: return StaticsResourcen.Resourcen["Filialverschiebung_ErrorCode_22"];
                case 23: return StaticsResourcen.Resourcen["Filialverschiebung_ErrorCode_23"];
                case 31: return StaticsResourcen.Resourcen["Filialverschiebung_ErrorCode_31"];
            }
            return null;
        }
    }
}
