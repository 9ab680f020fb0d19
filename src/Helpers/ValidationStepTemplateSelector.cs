/*
 * Declares an empty internal class in the helpers namespace.
 */
using System.Windows;
using System.Windows.Controls;
using VALMEBEX.Client.Model;

namespace VALMEBEX.Client.Helpers
{
	internal class ValidationStepTemplateSelector
	{
	}
}
