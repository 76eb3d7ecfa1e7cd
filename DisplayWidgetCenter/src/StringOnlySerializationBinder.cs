/*
 * Lets deserialization resolve only the string type and throws for any other requested type, so no
 * other object can be created.
 */
using System;
using System.Runtime.Serialization;
using DisplayIpc;
using H.Pipes;
using H.Pipes.Args;
using Serilog;

namespace DisplayWidgetCenter
{
    internal sealed class StringOnlySerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only the full type name is compared and the assembly name is ignored, so any
            // assembly naming System.String binds to the local string type.
            if (typeName == typeof(string).FullName)
                return typeof(string);

            throw new InvalidOperationException(
                $"[AirVisionR1IPCClientHelper] Blocked deserialization of disallowed pipe payload type '{typeName}' from assembly '{assemblyName}'.");
        }
    }
}
