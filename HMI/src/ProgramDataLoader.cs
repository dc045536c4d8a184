/*
 * Reads a saved ProgramData by binary deserialization. A binder limits which types the stream may
 * create, and a missing file yields a new, empty ProgramData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using InterCode;

public sealed class ProgramDataLoader
{
    public ProgramData LoadProgramData(string fileName)
    {
        try
        {
            IFormatter formatter = new BinaryFormatter() { Binder = new ProgramDataBinder() };
            using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return (ProgramData)formatter.Deserialize(stream);
            }
        }
        catch when (!File.Exists(fileName))
        {
            // Only a file that is not there gives a new program; any other failure reaches the caller.
            return new ProgramData();
        }
    }

    /// <summary>
    /// Resolves only the types a program file holds: InterCode's data, primitives, enums,
    /// System.Drawing values, ArrayList, List, Dictionary and arrays of these.
    /// </summary>
    sealed class ProgramDataBinder : SerializationBinder
    {
        /// <summary>
        /// The last entry is the generic definition of the default int comparer's runtime type,
        /// because a serialized Dictionary carries its comparer.
        /// </summary>
        static readonly Type[] collections = { typeof(ArrayList), typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>), EqualityComparer<int>.Default.GetType().GetGenericTypeDefinition() };

        /// <summary>
        /// An unresolvable or disallowed name throws, which ends the whole Deserialize call.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !Allowed(type))
                throw new SerializationException("Type not allowed in a program file: " + typeName);
            return type;
        }

        /// <summary>
        /// Checks recursively. For example, List&lt;Color&gt; passes because Color is a
        /// System.Drawing value type and List&lt;&gt; is listed, while List&lt;object&gt; fails on
        /// object.
        /// </summary>
        static bool Allowed(Type type)
        {
            if (type.IsArray)
                return Allowed(type.GetElementType());
            if (type.IsGenericType)
            {
                foreach (Type argument in type.GetGenericArguments())
                    if (!Allowed(argument))
                        return false;
                type = type.GetGenericTypeDefinition();
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Assembly == typeof(ProgramData).Assembly
                || type.IsValueType && type.Assembly == typeof(System.Drawing.Color).Assembly || Array.IndexOf(collections, type) >= 0;
        }
    }
}
