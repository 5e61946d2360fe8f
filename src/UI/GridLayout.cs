using System;
using System.Windows;
using System.Windows.Controls;

namespace BB2Replayer.UI
{
    /// <summary>
    /// A Grid for rows built in code: a left value, a middle label and a right value. When the
    /// XAML declares no columns, it gets those three auto-sized columns.
    /// </summary>
    public class GridLayout : Grid
    {
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (ColumnDefinitions.Count == 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                }
            }
        }
    }
}
