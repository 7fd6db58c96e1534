/*
 * Marker decorator whose layer TemplatedAdornerHelper targets for window-level adorners.
 */
using System.Windows.Documents;

namespace VELVAVIK.Framework.WPF
{
	public class WindowControlAdornerDecorator : AdornerDecorator
	{
	}
}
