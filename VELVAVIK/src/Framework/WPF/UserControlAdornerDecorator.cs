/*
 * Marker decorator whose layers TemplatedAdornerHelper climbs past when skipping.
 */
using System.Windows.Documents;

namespace VELVAVIK.Framework.WPF
{
	public class UserControlAdornerDecorator : AdornerDecorator
	{
	}
}
