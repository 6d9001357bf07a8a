// Replacement for MonoGame's effect compiler (mgfxc), which cannot run here (it needs Wine and a
// Windows DLL). It packs GLSL shaders, as an .fxspec file describes them, into the MGFX .xnb that
// MonoGame's DesktopGL runtime loads: usage: EffectPacker <spec.fxspec> <output.xnb>
//
// Spec lines (# starts a comment):
//   cbuffer <glsl uniform array> <size in bytes>       one buffer, shared by all shaders
//   param <name> <matrix|float4|float3|float|bool> <byte offset in the buffer>
//   texture <name> <2d|cube> <glsl sampler> <slot>      sampled by the pixel shaders
//   shader <id> <vertex|pixel> <glsl file> [define]
//   attribute <glsl name> <VertexElementUsage> <usage index>
//   technique <name> <vertex shader id> <pixel shader id> [alpha]
namespace EffectPacker
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    public static class Program
    {
        private static readonly string[] s_usages = { "Position", "Color", "TextureCoordinate", "Normal", "Binormal", "Tangent", "BlendIndices", "BlendWeight" };

        public static int Main(string[] args)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            string cbufferName = null;
            int cbufferSize = 0;
            List<string[]> parameters = new List<string[]>();
            List<string[]> textures = new List<string[]>();
            List<string[]> shaders = new List<string[]>();
            List<string[]> attributes = new List<string[]>();
            List<string[]> techniques = new List<string[]>();

            foreach (string line in File.ReadAllLines(args[0]))
            {
                string[] f = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length == 0)
                    continue;
                switch (f[0])
                {
                    case "cbuffer": cbufferName = f[1]; cbufferSize = int.Parse(f[2]); break;
                    case "param": parameters.Add(f); break;
                    case "texture": textures.Add(f); break;
                    case "shader": shaders.Add(f); break;
                    case "attribute": attributes.Add(f); break;
                    case "technique": techniques.Add(f); break;
                    default: throw new InvalidDataException("Unknown spec line: " + line);
                }
            }

            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);

            // Constant buffers: the one buffer and where each value parameter sits in it.
            w.Write(1);
            w.Write(cbufferName);
            w.Write((short)cbufferSize);
            w.Write(parameters.Count);
            for (int i = 0; i < parameters.Count; i++)
            {
                w.Write(i);
                w.Write(ushort.Parse(parameters[i][3]));
            }

            // Shaders, with the pixel shaders' samplers and the vertex shaders' attributes.
            w.Write(shaders.Count);
            foreach (string[] shader in shaders)
            {
                bool vertex = shader[2] == "vertex";
                string source = File.ReadAllText(Path.Combine(folder, shader[3]));
                if (shader.Length > 4)
                    source = "#define " + shader[4] + "\n" + source;
                byte[] code = Encoding.ASCII.GetBytes(source);
                w.Write(vertex);
                w.Write(code.Length);
                w.Write(code);

                w.Write((byte)(vertex ? 0 : textures.Count));
                for (int i = 0; !vertex && i < textures.Count; i++)
                {
                    byte slot = byte.Parse(textures[i][4]);
                    w.Write((byte)(textures[i][2] == "cube" ? 1 : 0));
                    w.Write(slot);
                    w.Write(slot);
                    w.Write(false);
                    w.Write(textures[i][3]);
                    w.Write((byte)(parameters.Count + i));
                }

                w.Write((byte)1);
                w.Write((byte)0);

                w.Write((byte)(vertex ? attributes.Count : 0));
                for (int i = 0; vertex && i < attributes.Count; i++)
                {
                    w.Write(attributes[i][1]);
                    w.Write((byte)Array.IndexOf(s_usages, attributes[i][2]));
                    w.Write(byte.Parse(attributes[i][3]));
                    w.Write((short)0);
                }
            }

            // Parameters: the values, then the textures.
            w.Write(parameters.Count + textures.Count);
            foreach (string[] p in parameters)
            {
                switch (p[2])
                {
                    case "matrix": WriteParameter(w, 2, 3, p[1], 4, 4); break;
                    case "float4": WriteParameter(w, 1, 3, p[1], 1, 4); break;
                    case "float3": WriteParameter(w, 1, 3, p[1], 1, 3); break;
                    case "float": WriteParameter(w, 0, 3, p[1], 1, 1); break;
                    case "bool": WriteParameter(w, 0, 1, p[1], 1, 1); break;
                    default: throw new InvalidDataException("Unknown parameter kind: " + p[2]);
                }
            }
            foreach (string[] t in textures)
                WriteParameter(w, 3, (byte)(t[2] == "cube" ? 9 : 7), t[1], 0, 0);

            // Techniques: one pass each, blended see-through when marked alpha.
            w.Write(techniques.Count);
            foreach (string[] t in techniques)
            {
                w.Write(t[1]);
                w.Write(0);
                w.Write(1);
                w.Write("P0");
                w.Write(0);
                w.Write(shaders.FindIndex(s => s[1] == t[2]));
                w.Write(shaders.FindIndex(s => s[1] == t[3]));
                bool alpha = t.Length > 4 && t[4] == "alpha";
                w.Write(alpha);
                if (alpha)
                {
                    // Add, InvSrcAlpha, SrcAlpha for alpha and colour; blend factor white; all channels.
                    w.Write(new byte[] { 0, 5, 4, 255, 255, 255, 255, 0, 5, 4, 15, 15, 15, 15 });
                    w.Write(-1);
                }
                w.Write(false);
                w.Write(false);
            }
            w.Flush();
            byte[] bodyBytes = body.ToArray();

            MemoryStream mgfx = new MemoryStream();
            BinaryWriter m = new BinaryWriter(mgfx);
            m.Write(Encoding.ASCII.GetBytes("MGFX"));
            m.Write((byte)10);
            m.Write((byte)0);
            m.Write(Hash(bodyBytes));
            m.Write(bodyBytes);
            m.Write(Encoding.ASCII.GetBytes("MGFX"));
            m.Flush();
            byte[] effect = mgfx.ToArray();

            MemoryStream xnb = new MemoryStream();
            BinaryWriter x = new BinaryWriter(xnb);
            x.Write(Encoding.ASCII.GetBytes("XNBd"));
            x.Write((byte)5);
            x.Write((byte)0);
            x.Write(0);
            x.Write((byte)1);
            x.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework, Version=3.8.3.0, Culture=neutral, PublicKeyToken=null");
            x.Write(0);
            x.Write((byte)0);
            x.Write((byte)1);
            x.Write(effect.Length);
            x.Write(effect);
            x.Seek(6, SeekOrigin.Begin);
            x.Write((int)xnb.Length);
            x.Flush();

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(args[1])));
            File.WriteAllBytes(args[1], xnb.ToArray());
            return 0;
        }

        /// <summary>
        /// Writes a parameter with no annotations, elements or members; value parameters get
        /// zero defaults.
        /// </summary>
        private static void WriteParameter(BinaryWriter w, byte parameterClass, byte type, string name, byte rows, byte columns)
        {
            w.Write(parameterClass);
            w.Write(type);
            w.Write(name);
            w.Write("");
            w.Write(0);
            w.Write(rows);
            w.Write(columns);
            w.Write(0);
            w.Write(0);
            for (int i = 0; i < rows * columns; i++)
                w.Write(0f);
        }

        /// <summary>
        /// The effect cache key: an effect with the key of one already loaded is cloned from it
        /// rather than read, so the key is a hash of the body.
        /// </summary>
        private static int Hash(byte[] data)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (byte b in data)
                    h = (h ^ b) * 16777619;
                h += h << 13;
                h ^= h >> 7;
                h += h << 3;
                h ^= h >> 17;
                h += h << 5;
                return h;
            }
        }
    }
}
