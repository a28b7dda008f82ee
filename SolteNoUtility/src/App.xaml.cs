using System.Windows;

namespace SolteNoUtility
{
    /// <summary>
    /// The utility's start: opens EnablerUtilWin.
    /// </summary>
    public partial class App : Application
    {
    }
}
