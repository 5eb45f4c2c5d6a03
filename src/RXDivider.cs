/*
 * Property attribute with header and subtitle fields, and its constructors leave both at their
 * default null.
 */
using UnityEngine;

public class RXDivider : PropertyAttribute {

    public string header;
    public string subtitle;
    
	public RXDivider (string header, string subtitle) 
	{
	
	}

    public RXDivider(string header)
    {

    }

    public RXDivider()
    {

    }
}
