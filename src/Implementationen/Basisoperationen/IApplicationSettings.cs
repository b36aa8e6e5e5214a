/*
 * Settings contract that returns URIs and transfer or image paths as strings, each through its own
 * parameterless method.
 */
namespace Implementationen.Basisoperationen
{
    public interface IApplicationSettings
    {
        string WebCatalogUri();

        string TransferPfadFuerEdifact();

        string BildpfadBasisFuerEdifact();

        string SchaufensterUploadUri();

        string SchaufensterAbrufUri();

        string TransferPfad();

        string EintragFuerBteFtpTransferPfad();
    }
}
