using System;

/// <summary>
/// The start: builds the launcher's scene and runs it on standard input, printing the screen.
/// </summary>
public static class Program
{
	public static void Main()
	{
		new Host(Console.Out).Run(Console.In);
	}
}
