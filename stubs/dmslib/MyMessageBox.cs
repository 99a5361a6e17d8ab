/*
 * Stand-in for dmslib's question box (the maker's library can't be had): a yes/no MessageBox.
 */
using System.Windows;

namespace dmslib
{
    public static class MyMessageBox
    {
        public static bool ShowWindow(Window owner, string text, string caption)
        {
            return MessageBox.Show(owner, text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
