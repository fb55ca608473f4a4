/*
 * Static helpers that walk a GameObject hierarchy recursively to collect or find components of
 * type T. The list versions append to a caller-supplied list: first the object's own components,
 * then each child subtree depth-first in transform order, or else each ancestor up to the root.
 * The single-result versions check the object itself before its parent or children, and return
 * null when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public static class IterationTools
{
	public static List<T> FindInChildren<T>( GameObject rootObject ) where T : Component
	{
		List<T> toReturn = new List<T>();
		FindInChildren<T>( rootObject, toReturn );
		return toReturn;
	}

	public static void FindInChildren<T>( GameObject rootObject, List<T> result ) where T : Component
	{
		result.AddRange( rootObject.GetComponents<T>() );
		
		for( int i=0 ; i < rootObject.transform.childCount ; i++ )
		{
			FindInChildren( rootObject.transform.GetChild(i).gameObject, result );
		}
	}
	
	public static List<T> FindInParents<T>(GameObject rootObject) where T : Component
	{
		List<T>	toReturn = new List<T>();
		FindInParents( rootObject, toReturn );
		return toReturn;
	}

	public static void FindInParents<T>( GameObject rootObject, List<T> result ) where T : Component
	{
		result.AddRange( rootObject.GetComponents<T>() );
		
		if( rootObject.transform.parent != null )
		{
			FindInParents( rootObject.transform.parent.gameObject, result );
		}
	}
	
	public static T FindComponentInParents<T>( GameObject rootObject ) where T : Component
	{
		if( rootObject.GetComponent< T >() != null )
		{
			return rootObject.GetComponent< T >();
		}
		
		if( rootObject.transform.parent != null )
		{
			return ( FindComponentInParents< T >( rootObject.transform.parent.gameObject ) );
		}
		return null;
	}

	public static T FindComponentInChildren<T>( GameObject rootObject ) where T : Component
	{
		if( rootObject.GetComponent< T >() != null )
		{
			return rootObject.GetComponent< T >();
		}

		for( int i=0 ; i < rootObject.transform.childCount ; i++ )
		{
			// Depth-first, so a match deep inside the first child wins over one directly on the
			// second child.
			T result = FindComponentInChildren< T > ( rootObject.transform.GetChild( i ).gameObject );
			if( result != null )
			{
				return result;
			}
		}

		return null;
	}
}
