using Common.Foundation;

namespace VALMEBEX.Client.ViewModels
{
    /// <summary>
    /// A plain message with an OK button.
    /// </summary>
    public class MessageViewModel : ObservableObject
    {
        public string Message { get; set; }
    }
}
