using Xamarin.Forms;

namespace RenleDex.Forms.Controls
{
    /// <summary>
    /// A button styled by its kind (labelTYpe: "postsubmit", ...).
    /// </summary>
    public class TextButton : Button
    {
        public string labelTYpe { get; set; }
    }
}
