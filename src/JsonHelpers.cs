/*
 * Teaches LitJson's JsonMapper how to write Unity's Rect, Vector3 and Quaternion as plain objects
 * of their float fields. It also makes three game enums travel as their member names in both
 * directions. Register must run before any JsonMapper call that meets these types, or these
 * converters are not used.
 */
using LitJson;
using System;
using UnityEngine;

public static class JsonHelpers
{
    public static void Register()
    {
        JsonMapper.RegisterExporter<Rect>(ExportRect);
        JsonMapper.RegisterExporter<Vector3>(ExportVector3);
        JsonMapper.RegisterExporter<Quaternion>(ExportQuaternion);

        // Each enum is written as its member name rather than its number, so the text stays
        // readable and survives reordering of the enum's members.
        JsonMapper.RegisterExporter<E_Difficulty>(ExportEnum);
        JsonMapper.RegisterExporter<E_ProductType>(ExportEnum);
        JsonMapper.RegisterExporter<E_CameraAlign>(ExportEnum);
        // And they are read back from their names.
        JsonMapper.RegisterImporter<string, E_Difficulty>(ImportEnum<E_Difficulty>);
        JsonMapper.RegisterImporter<string, E_ProductType>(ImportEnum<E_ProductType>);
        JsonMapper.RegisterImporter<string, E_CameraAlign>(ImportEnum<E_CameraAlign>);
    }

    /// <summary>
    /// Writes only x, y, width and height. Any other Rect values are derived from these four, so
    /// nothing is lost.
    /// </summary>
    private static void ExportRect(Rect rect, JsonWriter writer)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName("x");
        writer.Write(rect.x);
        writer.WritePropertyName("y");
        writer.Write(rect.y);
        writer.WritePropertyName("width");
        writer.Write(rect.width);
        writer.WritePropertyName("height");
        writer.Write(rect.height);
        writer.WriteObjectEnd();
    }

    private static void ExportVector3(Vector3 vector, JsonWriter writer)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName("x");
        writer.Write(vector.x);
        writer.WritePropertyName("y");
        writer.Write(vector.y);
        writer.WritePropertyName("z");
        writer.Write(vector.z);
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// All four components are written, so a rotation can be rebuilt without renormalising.
    /// </summary>
    private static void ExportQuaternion(Quaternion quaternion, JsonWriter writer)
    {
        writer.WriteObjectStart();
        writer.WritePropertyName("x");
        writer.Write(quaternion.x);
        writer.WritePropertyName("y");
        writer.Write(quaternion.y);
        writer.WritePropertyName("z");
        writer.Write(quaternion.z);
        writer.WritePropertyName("w");
        writer.Write(quaternion.w);
        writer.WriteObjectEnd();
    }

    /// <summary>
    /// The constraint "struct" also admits non-enum value types, hence the runtime IsEnum check.
    /// Every registration above passes an enum, so the throw is not reached from Register.
    /// </summary>
    private static void ExportEnum<T>(T someEnum, JsonWriter writer) where T : struct
    {
        Type type = typeof(T);
        if (!type.IsEnum)
        {
            throw new Exception("Type given must be an Enum");
        }

        writer.Write(Enum.GetName(type, someEnum));
    }

    private static T ImportEnum<T>(string name) where T : struct
    {
        // Enum.Parse matches names case-sensitively here and throws ArgumentException for a name
        // that is not a member. A bad value in the JSON therefore stops the import rather than
        // yielding a default.
        return (T)Enum.Parse(typeof(T), name);
    }
}
