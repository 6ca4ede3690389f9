/*
 * Code-behind for a view that has no logic of its own beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MouseCrossingUI.Views
{
    /// <summary>
    /// CrossingOffView.xaml 的交互逻辑
    /// </summary>
    public partial class CrossingOffView : UserControl
    {
        public CrossingOffView()
        {
            InitializeComponent();
        }
    }
}
