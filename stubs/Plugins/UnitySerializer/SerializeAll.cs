// Stand-in for UnitySerializer's [SerializeAll] attribute (whydoidoit's UnitySerializer plug-in): marks a
// class whose private fields and properties are serialised too. This stand-in's serialiser always does so.
using System;

public class SerializeAll : Attribute
{
}
