// Stand-in for the Silverlight SDK assembly System.Windows.Controls.Data: its DataGrid types are
// forwarded to WPF's own, so the data: prefix of the XAML resolves unchanged.
using System.Runtime.CompilerServices;
using System.Windows.Controls;

[assembly: TypeForwardedTo(typeof(DataGrid))]
[assembly: TypeForwardedTo(typeof(DataGridTemplateColumn))]
[assembly: TypeForwardedTo(typeof(DataGridTextColumn))]
