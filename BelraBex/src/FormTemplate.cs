using System.Windows.Forms;

namespace BelraBex
{
    /// <summary>The base of the PMS's forms.</summary>
    public class FormTemplate : Form
    {
    }
}
