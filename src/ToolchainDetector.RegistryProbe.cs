using Microsoft.Win32;

internal sealed partial class ToolchainDetector
{
    private partial struct RegistryProbe
    {
        /// <summary>
        /// Lê o nome, a versão, o fabricante e o local da instalação da chave; um valor ausente é lido como texto vazio.
        /// </summary>
        public void Read(RegistryKey chave)
        {
            Name = chave.GetValue("DisplayName", string.Empty).ToString();
            Version = chave.GetValue("DisplayVersion", string.Empty).ToString();
            Publisher = chave.GetValue("Publisher", string.Empty).ToString();
            InstallLocation = chave.GetValue("InstallLocation", string.Empty).ToString();
        }
    }
}
