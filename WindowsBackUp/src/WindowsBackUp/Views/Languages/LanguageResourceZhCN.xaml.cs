using System.Windows;

namespace WindowsBackUp.Views
{
    /// <summary>
    /// The simplified Chinese language resource (LanguageResourceZhCN.xaml).
    /// </summary>
    public partial class LanguageResourceZhCN : ResourceDictionary
    {
        public LanguageResourceZhCN()
        {
            InitializeComponent();
        }
    }
}
