using System;

/// <summary>
/// The game's art as PNG bytes. Each picture is a blank placeholder in Res/, built into the
/// assembly, sized to cover its place at 100 pixels per unit and the scale Init gives it.
/// </summary>
public static class Res
{
    public static readonly byte[]
    backspace = Load("backspace"),
    question = Load("question"),
    refr = Load("refr"),
    c2 = Load("c2"),
    point = Load("point"),
    c5 = Load("c5"),
    panel = Load("panel"),
    red = Load("red"),
    black = Load("black"),
    black_red = Load("black_red"),
    purple = Load("purple"),
    block = Load("block");

    private static byte[] Load(string name)
    {
        using (var stream = typeof(Res).Assembly.GetManifestResourceStream("Res." + name + ".png"))
        {
            var bytes = new byte[stream.Length];
            stream.ReadExactly(bytes);
            return bytes;
        }
    }
}
