/*
 * A module initializer hooks the default load context's Resolving event, which fires only after
 * normal probing fails. For a listed name, Build reads the public type definitions from the
 * reference assembly's metadata, recreates each as an empty class, struct, interface or enum, and
 * returns the saved image for the context to load. Any other name returns null so resolution
 * continues.
 */
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace FolderExplorer.Tests;

/// <summary>
/// WPF does not run here, yet the program's classes hold WPF-typed members, so the runtime must
/// load WPF's types to load those classes. When it asks for a WPF assembly, this builds a stand-in
/// holding the public types of WPF's reference assembly (from the targeting pack the build
/// restored) with the right kinds but no members. The tests never call into them.
/// </summary>
internal static class WpfAssemblies
{
    private static readonly string[] Names = { "PresentationFramework", "PresentationCore", "WindowsBase", "System.Xaml" };

    [ModuleInitializer]
    internal static void Register()
    {
        AssemblyLoadContext.Default.Resolving += (context, name) =>
            Names.Contains(name.Name) ? context.LoadFromStream(Build(name)) : null;
    }

    private static MemoryStream Build(AssemblyName name)
    {
        // NUGET_PACKAGES, when set, replaces the .nuget/packages folder under the user profile.
        var packs = Path.Combine(Environment.GetEnvironmentVariable("NUGET_PACKAGES")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".nuget", "packages"), "microsoft.windowsdesktop.app.ref");
        // Only pack folders starting with the running runtime's major version are searched; Last
        // throws if none holds the dll.
        var file = Directory.GetDirectories(packs, $"{Environment.Version.Major}.*").Select(d => Path.Combine(d, "ref", $"net{Environment.Version.Major}.0", name.Name + ".dll")).Last(File.Exists);

        // Keeping the requested version lets the built assembly satisfy the reference that
        // triggered the load.
        var assembly = new PersistedAssemblyBuilder(new AssemblyName(name.Name) { Version = name.Version }, typeof(object).Assembly);
        var module = assembly.DefineDynamicModule(name.Name);
        using var pe = new PEReader(File.OpenRead(file));
        var reader = pe.GetMetadataReader();
        foreach (var type in reader.TypeDefinitions.Select(reader.GetTypeDefinition))
        {
            // Nested public types carry NestedPublic rather than Public visibility, so they are
            // skipped too.
            if ((type.Attributes & TypeAttributes.VisibilityMask) != TypeAttributes.Public)
            {
                continue;
            }
            var fullName = reader.GetString(type.Namespace) + "." + reader.GetString(type.Name);
            // Only a base given as a type reference is named; a base defined in the same assembly
            // yields null, making a plain class.
            var baseName = type.BaseType.Kind == HandleKind.TypeReference ? reader.GetString(reader.GetTypeReference((TypeReferenceHandle)type.BaseType).Name) : null;
            if (baseName == "Enum")
            {
                module.DefineEnum(fullName, TypeAttributes.Public, UnderlyingType(reader, type)).CreateType();
                continue;
            }
            var builder = baseName switch
            {
                "ValueType" => module.DefineType(fullName, TypeAttributes.Public | TypeAttributes.Sealed, typeof(ValueType)),
                _ when (type.Attributes & TypeAttributes.Interface) != 0 => module.DefineType(fullName, TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract),
                _ => module.DefineType(fullName, TypeAttributes.Public),
            };
            // Declaring the same number of generic parameters keeps the arity matching references
            // to the type.
            var arity = type.GetGenericParameters().Count;
            if (arity > 0)
            {
                builder.DefineGenericParameters(Enumerable.Range(0, arity).Select(i => "T" + i).ToArray());
            }
            builder.CreateType();
        }
        var stream = new MemoryStream();
        assembly.Save(stream);
        // Rewind so LoadFromStream reads from the start.
        stream.Position = 0;
        return stream;
    }

    private static Type UnderlyingType(MetadataReader reader, TypeDefinition type)
    {
        // The first instance field holds the enum's value, so its type is the underlying type.
        var field = type.GetFields().Select(reader.GetFieldDefinition).First(f => (f.Attributes & FieldAttributes.Static) == 0);
        var signature = reader.GetBlobReader(field.Signature);
        signature.ReadSignatureHeader();
        // Int32 and any code not listed map to int.
        return signature.ReadSignatureTypeCode() switch
        {
            SignatureTypeCode.Byte => typeof(byte),
            SignatureTypeCode.SByte => typeof(sbyte),
            SignatureTypeCode.Int16 => typeof(short),
            SignatureTypeCode.UInt16 => typeof(ushort),
            SignatureTypeCode.UInt32 => typeof(uint),
            SignatureTypeCode.Int64 => typeof(long),
            SignatureTypeCode.UInt64 => typeof(ulong),
            _ => typeof(int),
        };
    }
}
