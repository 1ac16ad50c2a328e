// Stands in for MonoGame's effect compiler (MGCB's EffectProcessor), which needs wine and Microsoft's
// shader compiler and so cannot run here. It writes an Effect .xnb (MGFX version 10, OpenGL) that
// MonoGame 3.8.3 loads, from GLSL shaders and a small description of the effect:
//   technique NAME        the technique, with one pass
//   vertex FILE           GLSL vertex shader (optional: without it SpriteBatch's own stays)
//   pixel FILE            GLSL pixel shader
//   cullnone              the pass draws both faces
//   float|float4|float4x4 NAME   a parameter, declared in GLSL as uniform vec4 NAME[1] or NAME[4]
//   texture NAME          a texture, sampled in GLSL through uniform sampler2D NAME
// Vertex attributes are bound by name: *position* to POSITION, *color* to COLOR, *texcoord* to
// TEXCOORD, with a trailing digit as the usage index.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

static class Program
{
    class Parameter
    {
        public string Name;
        public byte Class, Type, Rows, Columns;
    }

    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: EffectBuilder DESCRIPTION OUTPUT.xnb");
            return 2;
        }
        string folder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
        string technique = null, vertexFile = null, pixelFile = null;
        bool cullNone = false;
        var parameters = new List<Parameter>();
        foreach (string raw in File.ReadAllLines(args[0]))
        {
            string[] words = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                continue;
            switch (words[0])
            {
                case "technique": technique = words[1]; break;
                case "vertex": vertexFile = Path.Combine(folder, words[1]); break;
                case "pixel": pixelFile = Path.Combine(folder, words[1]); break;
                case "cullnone": cullNone = true; break;
                case "float": parameters.Add(new Parameter { Name = words[1], Class = 0, Type = 3, Rows = 1, Columns = 1 }); break;
                case "float4": parameters.Add(new Parameter { Name = words[1], Class = 1, Type = 3, Rows = 1, Columns = 4 }); break;
                case "float4x4": parameters.Add(new Parameter { Name = words[1], Class = 2, Type = 3, Rows = 4, Columns = 4 }); break;
                case "texture": parameters.Add(new Parameter { Name = words[1], Class = 3, Type = 7 }); break;
                default: throw new InvalidDataException("unknown line in " + args[0] + ": " + raw);
            }
        }

        byte[] body = Body(technique, vertexFile, pixelFile, cullNone, parameters);
        var mgfx = new MemoryStream();
        var w = new BinaryWriter(mgfx);
        w.Write(Encoding.ASCII.GetBytes("MGFX"));
        w.Write((byte)10);
        w.Write((byte)0);
        // MonoGame caches effects by this key, so it is taken from the body.
        w.Write(Fnv1a(body));
        w.Write(body);
        w.Write(Encoding.ASCII.GetBytes("MGFX"));

        var xnb = new MemoryStream();
        w = new BinaryWriter(xnb);
        w.Write(Encoding.ASCII.GetBytes("XNBd"));
        w.Write((byte)5);
        w.Write((byte)0);
        w.Write(0);
        w.Write7BitEncodedInt(1);
        w.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework");
        w.Write(0);
        w.Write7BitEncodedInt(0);
        w.Write7BitEncodedInt(1);
        w.Write((int)mgfx.Length);
        w.Write(mgfx.ToArray());
        w.Seek(6, SeekOrigin.Begin);
        w.Write((int)xnb.Length);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(args[1])));
        File.WriteAllBytes(args[1], xnb.ToArray());
        return 0;
    }

    static byte[] Body(string technique, string vertexFile, string pixelFile, bool cullNone, List<Parameter> parameters)
    {
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        // Each value parameter is a constant buffer of its own, named after it.
        var buffers = parameters.Where(p => p.Class != 3).ToList();
        var textures = parameters.Where(p => p.Class == 3).ToList();
        w.Write(buffers.Count);
        foreach (var p in buffers)
        {
            w.Write(p.Name);
            w.Write((short)(16 * p.Rows));
            w.Write(1);
            w.Write(parameters.IndexOf(p));
            w.Write((ushort)0);
        }

        var shaders = new List<string>();
        if (vertexFile != null)
            shaders.Add(vertexFile);
        shaders.Add(pixelFile);
        w.Write(shaders.Count);
        foreach (string file in shaders)
        {
            string glsl = File.ReadAllText(file);
            bool isVertex = file == vertexFile;
            w.Write(isVertex);
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            w.Write(code.Length);
            w.Write(code);

            var sampled = textures.Where(p => Regex.IsMatch(glsl, @"uniform\s+sampler2D\s+" + p.Name + @"\s*;")).ToList();
            w.Write((byte)sampled.Count);
            foreach (var p in sampled)
            {
                w.Write((byte)0);
                w.Write((byte)textures.IndexOf(p));
                w.Write((byte)textures.IndexOf(p));
                w.Write((byte)0);
                w.Write(p.Name);
                w.Write((byte)parameters.IndexOf(p));
            }

            var used = buffers.Where(p => Regex.IsMatch(glsl, @"uniform\s+vec4\s+" + p.Name + @"\s*\[")).ToList();
            w.Write((byte)used.Count);
            foreach (var p in used)
                w.Write((byte)buffers.IndexOf(p));

            var attributes = isVertex ? Regex.Matches(glsl, @"attribute\s+vec\d\s+(\w+)\s*;").Select(m => m.Groups[1].Value).ToList() : new List<string>();
            w.Write((byte)attributes.Count);
            foreach (string name in attributes)
            {
                string lower = name.ToLowerInvariant();
                byte usage = lower.Contains("position") ? (byte)0 : lower.Contains("color") ? (byte)1 : lower.Contains("texcoord") ? (byte)2 : throw new InvalidDataException("no usage for attribute " + name);
                w.Write(name);
                w.Write(usage);
                w.Write((byte)(char.IsDigit(name[^1]) ? name[^1] - '0' : 0));
                w.Write((short)0);
            }
        }

        w.Write(parameters.Count);
        foreach (var p in parameters)
        {
            w.Write(p.Class);
            w.Write(p.Type);
            w.Write(p.Name);
            w.Write("");
            w.Write(0);
            w.Write(p.Rows);
            w.Write(p.Columns);
            w.Write(0);
            w.Write(0);
            if (p.Class != 3)
                for (int i = 0; i < p.Rows * p.Columns; i++)
                    w.Write(0f);
        }

        w.Write(1);
        w.Write(technique);
        w.Write(0);
        w.Write(1);
        w.Write("P0");
        w.Write(0);
        w.Write(vertexFile != null ? 0 : -1);
        w.Write(shaders.Count - 1);
        w.Write((byte)0);
        w.Write((byte)0);
        if (cullNone)
        {
            w.Write((byte)1);
            w.Write((byte)0);
            w.Write(0f);
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write(0f);
        }
        else
        {
            w.Write((byte)0);
        }
        return stream.ToArray();
    }

    static int Fnv1a(byte[] data)
    {
        uint hash = 2166136261;
        foreach (byte b in data)
            hash = (hash ^ b) * 16777619;
        return (int)hash;
    }
}
