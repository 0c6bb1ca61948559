using System.Windows;

namespace JalsaBexPublishScheduler;
public partial class App : Application
{
}
