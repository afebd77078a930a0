/*
 * Deserialization binder that resolves each recorded type name against the currently executing
 * assembly and ignores the assembly name stored in the data.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public sealed class VersionDeserializationBinder : SerializationBinder 
{ 

	public VersionDeserializationBinder()
	{
	}
    public override Type BindToType(string assemblyName, string typeName) 
    { 
        // Returns null when either name is missing. Type.GetType also returns null when that
        // assembly has no type of that name.
        if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName)) 
        { 
            Type typeToDeserialize = null; 

            assemblyName = Assembly.GetExecutingAssembly().FullName; 
            // The following line of code returns the type. 
            typeToDeserialize = Type.GetType(String.Format("{0}, {1}", 
                typeName, assemblyName)); 

            return typeToDeserialize; 
        } 

        return null; 
    } 
}
