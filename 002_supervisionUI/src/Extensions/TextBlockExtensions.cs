using System.Windows.Controls;
using System.Windows.Data;

namespace supervisionUI.Extensions
{
    public static class TextBlockExtensions
    {
        /// <summary>
        /// Invokes {Binding="..."} to update the values bound by view model.
        /// </summary>
        public static void NotifyTextPropertyChanged(this TextBlock textBlock)
        {
            // Re-reads the bound source value into Text. Does nothing when Text has no binding.
            BindingExpression binding = textBlock.GetBindingExpression(TextBlock.TextProperty);
            binding?.UpdateTarget();
        }
    }
}
