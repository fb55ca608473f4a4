/*
 * Holds the credits sections, given once to the constructor and read-only from outside.
 */
using System.Collections.Generic;

public class CreditsData
{
	public CreditsData( List<CreditsSection> _sections )
	{
		sections = _sections;
	}
	
	public List<CreditsSection> sections { get; private set; }
}
