/*
 * A window whose entire content is one Canvas, created in the constructor and exposed publicly.
 */
using System.Windows;
using System.Windows.Controls;

using SolraRix;

internal sealed class MainWindow : Window
{
    public Canvas Canvas;

    #region Constructor

    public MainWindow()
        : base()
    {
        Canvas = new Canvas();

        AddChild(Canvas);
    }

    #endregion
}
