using System.Windows;

namespace dorderex {
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application {
    }
}
