/*
 * Declares an FTP configuration source that yields base URIs for files and images, the transfer
 * mode and the network credentials. It is loaded through three ReadConfiguration overloads keyed
 * by a decimal id. Accepted file endings are set as an array and checked one at a time, and flags
 * control deletion and duplicate files.
 */
using System;
using System.Net;
using GlobaleDefinitionen;
using Implementationen;

namespace ElvoNex.FTP
{
    public interface IFtpKonfiguration
    {
        Uri BaseUri();

        Uri BaseUriBilder();

        FtpTransferMode TransferMode();

        NetworkCredential Credential();

        void ReadConfiguration(ServerParameter serverParamter, decimal id);

        void ReadConfiguration(ServerParameter serverParamter, decimal id, string ersteller);

        void ReadConfiguration(ServerParameter serverParamter, decimal id, Tasks task);

        bool PasstDieDateiEndung(string dateiEndung);

        void SetzeDateiEndungen(string[] dateiEndungen);

        bool DateiLoeschen();

        bool DoppelteDateienErlauben();

        bool KeineKonfigurationVorhanden { get; }
    }
}
