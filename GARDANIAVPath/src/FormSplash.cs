/*
 * Empty splash form; its constructor only runs designer initialization.
 */
using System.Windows.Forms;

namespace GARDANIA.VPath
{
    public partial class FormSplash : Form
    {
        public FormSplash()
        {
            InitializeComponent();
        }
    }
}
