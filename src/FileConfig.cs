/*
 * Get returns the supplied default value unchanged, and the constructor keeps nothing.
 */
using UnityEngine;
using System;

public class FileConfig
{
    public FileConfig(string tmp)
    {
    }

	public Type Get<Type>(string name, Type default_value)
	{
		Type value = default_value;
		return value;
	}
}
