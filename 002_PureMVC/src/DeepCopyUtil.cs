/*
 * Copies one object's state onto another by reflection: first each writable instance property,
 * public or not, then each instance field declared on the destination's runtime type and its base
 * types. Member lists are built once per destination type and kept in two static caches that are
 * never cleared. Values are assigned as they are, so reference-type members of both objects end up
 * pointing at the same objects. The one-argument overload creates a fresh instance and fills it
 * through the two-argument one.
 */
using UnityEngine;
using System.Reflection;
using System;
using System.Collections.Generic;

public class DeepCopyUtil
{	
	static private BindingFlags BF = (BindingFlags.Instance | 
		BindingFlags.Public | 
		BindingFlags.NonPublic);
	static private Dictionary<Type, PropertyInfo[]> properties_cache = new Dictionary<Type, PropertyInfo[]>();
	static private Dictionary<Type, FieldInfo[]> fieldinfo_cache = new Dictionary<Type, FieldInfo[]>();

    static public void ReflectionCopy<T>(T original, T destination)
	{
		if (original == null || destination == null)
		{
			Debug.LogError("DeepCopyUtil::ReflectionCopy original or destination is null");
			return ;
		}
		
		Type type = destination.GetType();
		PropertyInfo[] properties = null;
		if (properties_cache.ContainsKey(type))
		{
			properties = properties_cache[type];
		}else
		{
			properties = type.GetProperties(BF);
			properties_cache.Add(type, properties);
		}
		
		foreach (var prop in properties)
		{ 
			// Read-only properties are skipped, and a getter or setter that throws only logs a
			// warning before the loop moves on.
			if (!prop.CanWrite) continue;
			
			try{
				prop.SetValue(destination, prop.GetValue(original, null), null); 
			}catch
			{
				Debug.LogWarning("DeepCopyUtil::ReflectionCopy SetValue Error, info = " + prop.ToString());
			}
		}
		
		{
			FieldInfo[] field_infos = null;
			if (fieldinfo_cache.ContainsKey(type))
			{
				field_infos = fieldinfo_cache[type];
			}else
			{
				// Base classes' private fields, auto-property backing fields among them, are copied too.
				List<FieldInfo> fields = new List<FieldInfo>();
				for (Type t = type; t != null; t = t.BaseType)
					fields.AddRange(t.GetFields(BF | BindingFlags.DeclaredOnly));
				field_infos = fields.ToArray();
				fieldinfo_cache.Add(type, field_infos);
			}
			
			foreach (var field_info in field_infos)
			{
				// Fields are written after properties, so a backing field that a property setter
				// changed is overwritten again with the original's value.
				field_info.SetValue(destination, field_info.GetValue(original));
			}
		}
	}
	
	static public T ReflectionCopy<T>(T original)
	{
		if (original == null)
		{
			Debug.LogError("DeepCopyUtil::SerializeCopy original is null");
			return default(T);
		}
		
		// Needs a public parameterless constructor on T; a derived original's extra members are
		// not copied.
		// Boxed once, so a struct's fields are written into the copy that is returned.
		object copy = Activator.CreateInstance(typeof(T));
		ReflectionCopy<object>(original, copy);
		return (T)copy;
	}
	
	
}
