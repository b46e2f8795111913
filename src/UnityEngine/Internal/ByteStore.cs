/*
 * Holds a single byte array in a static field that any code in the same assembly can read or
 * replace.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using UnityEngine;
using UnityEngine.Bindings;
using UnityEngine.Internal;
using UnityEngine.Scripting;
using UnityEngine.Rendering;

#pragma warning disable CS0660, CS0661, CS1591, CA1069


namespace UnityEngine.Internal {
    static class ByteStore
    {
        /// <summary>
        /// Starts as null, and every reader shares this one array.
        /// </summary>
        static internal byte[] Bytes;
    }
}
