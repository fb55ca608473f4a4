/*
 * Decodes bytes to a string; StreamReader detects any byte order mark, picks the encoding from it,
 * and defaults to UTF-8.
 */
using UnityEngine;
using System.IO;

public class FileTools
{
	public static string GetTextWithoutBOM( TextAsset textAsset )
	{	
		return GetText( textAsset.bytes );
	}

	public static string GetText( byte[] data )
	{		
		MemoryStream outStream = new MemoryStream( data );
		StreamReader readStream = new StreamReader( outStream, true );
		string toReturn = readStream.ReadToEnd();
		readStream.Close();
		outStream.Close();

		return toReturn;
	}
}
