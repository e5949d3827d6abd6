/*
 * Event payload carrying a value per prop type; the array reference is stored, not a copy.
 */
using System;

public class PropsChangedEventArgs : EventArgs
{
	public readonly int[] props;

	public PropsChangedEventArgs(int[] props)
	{
		this.props = props;
	}
}
