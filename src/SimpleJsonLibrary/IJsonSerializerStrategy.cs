using System;
using System.CodeDom.Compiler;

namespace SimpleJsonLibrary {
    [GeneratedCode("simple-json", "1.0.0")]
    interface IJsonSerializerStrategy {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1007:UseGenericsWhereAppropriate", Justification = "Need to support .NET 2")]
        bool TrySerializeNonPrimitiveObject(object input, out object output);
        object DeserializeObject(object value, Type type);
    }
}
