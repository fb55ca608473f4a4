/*
 * Holds one credits heading and the names listed under it, both set only by the constructor.
 */
using System.Collections.Generic;

public class CreditsSection
{
	public CreditsSection( string _title, List<string> _names )
	{
		title = _title;
		names = _names;
	}
	
	public string title { get; private set; }
	public List<string> names { get; private set; }
}
