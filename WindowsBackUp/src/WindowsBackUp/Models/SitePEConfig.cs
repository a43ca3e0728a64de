/*
 * Groups three PEDownLoadConfig settings, one per site. Each is a plain property over its own
 * field with no default, so it stays null until set.
 */
namespace WindowsBackUp.Models
{
    public class SitePEConfig
    {
        private PEDownLoadConfig _4ddig;
        private PEDownLoadConfig _4ddignet;
        private PEDownLoadConfig _ppcbing;
        public PEDownLoadConfig FendaToDownloadConfig { get => _4ddig; set => _4ddig = value; }
        public PEDownLoadConfig FendaToNetDownloadConfig { get => _4ddignet; set => _4ddignet = value; }
        public PEDownLoadConfig PPCBing { get => _ppcbing; set => _ppcbing = value; }
    }
}
