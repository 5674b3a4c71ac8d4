// Stands in for the XNA 3.1 content pipeline; it is not Microsoft's code. The art, sounds and shaders
// are missing, so it writes a blank placeholder .xnb for each asset that 002_WELBEDOR loads, into
// 002_WELBEDOR/Content/, in the format that the stand-in's ContentReader reads
// (stubs/Xna/Framework/Content/ContentReader.cs). Run: dotnet run --project stubs/ContentTool
// To add an asset, add its name, as the game loads it, to the list of its kind in Main. The XACT
// audio files are written by Xact.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

/// <summary>
/// Writes each placeholder asset through Save, which hands a fresh Xnb to a callback and stores the
/// result under the content folder, creating any missing folders. Object puts the reader's
/// one-based number before each value and registers that reader the first time it is used. Share
/// queues an object, such as a model's effect, to be written after the asset body, and returns the
/// one-based number that the parts write to refer to it. The model writers nest these calls, so the
/// order of writes inside each callback is the byte order of the file.
/// </summary>
static class Program
{
    const int VertexStride = 20; // VertexPositionTexture

    static string contentRoot;

    static void Main()
    {
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "002_WELBEDOR")))
        {
            root = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(root));
        }
        contentRoot = Path.Combine(root, "002_WELBEDOR", "Content");

        foreach (string name in new[] { "ABXYbutton", "BG_SessionSearchPopup", "ChildIcon", "Confetti", "Confetti_Medal", "CreateFile", "CutLine",
            "CutLineAnimation", "DecideNumBack_C", "DecideNumBack_L", "DecideNumBack_R", "DecideNumberBottomImage",
            "DecideNumberTopImage", "DecisionNumberImage", "DisableModeImage_100", "DisableModeImage_online",
            "DisconnectMessage", "FightCall", "Fukidashi", "GameStartBackString", "GameStartBlackFrame",
            "GameStartBlackFrameLine", "GameStartBlackLeftFrame", "GameStartBlackRightDownFrame",
            "GameStartBlackRightUpFrame", "GameStartFrontString", "GetMedalNumber", "GetMedalString", "GetPointMessage",
            "Icon_GamePlayer", "LeftOrderImage", "LoadError", "LoadPopup", "Logo", "Loser_info", "MedalExplain", "MedalIcon", "MedalIcon_back",
            "MedalString", "Mode_Explain", "Mode_Image", "Mode_Select_1", "Mode_Select_2", "Mode_Title",
            "NumberSelectorImage", "NumselCursor", "OrderTextImage", "ParentIcon", "ParentNamePlate", "ParentNameString", "PauseImage",
            "PlayReference", "Player_pointer", "PointNumber", "PrivateSlotMessage", "ProfileBoxBackPlate",
            "ProfileBoxRankName", "ProfileBoxRankName_S", "ProfileBoxTextLayer", "RankUpBackGround", "RankUpString",
            "ResultMessageImage", "Result_Lose_Curtain", "Result_Win_Curtain", "SaveMessage", "SessionCreateMessageImage",
            "SessionFrameImage", "SessionHandIcon", "SessionJoin", "SessionJoinFail", "SessionRoomIcon", "SessionRoomSelectFourImage",
            "SessionRoomSelectTwoImage", "SessionSearchMissing", "SessionSelectLine", "SetAmenity", "SuccessImage",
            "ThinkFukidashi_C", "ThinkFukidashi_L", "ThinkFukidashi_R", "ThinkWaiting", "TimeNumberCount", "TitleImage",
            "TitleMessageImage", "TutorialMessage1", "TutorialMessage2", "TutorialMessage3", "TutorialMessage4",
            "TutorialMessage5", "TutorialMessage6", "TutorialMessage7", "UpCount_Circle", "VibrationSelectMessage",
            "WinCountNumber", "WinCountString", "WinIcon_Normal", "WinIcon_Training", "WinPersonCount", "WinRecordString",
            "copyright", "isseno_call", "mode_selsect_cursor", "session_index", "voice_sel", "voice_sel_BG" })
        {
            Texture(@"Game2DTexture\" + name, 256, 256);
        }
        foreach (string name in new[] { "bg_title", "bg_title_fade", "bg_title_Medal", "Result_Win_BG", "Result_Lose_BG",
            "Result_Kachinuki_BG" })
        {
            Texture(@"Game2DTexture\" + name, 1280, 720);
        }
        foreach (string name in new[] { "BlackPixel", "fadeTexture" })
        {
            Texture(@"Game2DTexture\" + name, 1, 1);
        }
        foreach (string name in new[] { "hand_tx", "hand_sp" })
        {
            Texture(@"GameModel\Hand\" + name, 512, 512);
        }
        for (int i = 0; i <= 11; i++)
        {
            Texture(@"GameModel\Hand\wrist_tx_" + i.ToString("D2"), 256, 256);
            Texture(@"GameModel\Hand\wrist_cm_" + i.ToString("D2"), 256, 256);
        }
        foreach (string name in new[] { "Gold_CM", "Silver_CM" })
        {
            Save(@"GameModel\" + name, x => x.Object("TextureCubeReader", w => w.Write(64)));
        }
        Font(@"DebugAsset\DebugFont", 16);
        Font(@"GameFont\GamerTagFont", 28);
        Font(@"GameFont\ProfileBoxFont", 22);
        Save(@"ShaderEffect\GaussianFilter", x => WriteEffect(x, "technique GaussianFilter Horizontal Vertical",
            "param Weight[8]", "param InvTexWidth", "param InvTexHeight", "param SourceTexture"));
        Hand(@"GameModel\Hand\l_hand", -1);
        Hand(@"GameModel\Hand\r_hand", 1);
        Room(@"GameModel\room_01");
        Room(@"GameModel\room_02");
        Xact.Write(contentRoot);
    }

    static void Save(string assetName, Action<Xnb> writeAsset)
    {
        Xnb xnb = new Xnb();
        writeAsset(xnb);
        string path = Path.Combine(contentRoot, assetName.Replace('\\', '/') + ".xnb");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        xnb.Save(path);
    }

    static void Texture(string assetName, int width, int height)
    {
        // Only the width and height are written. A real XNA Texture2D entry also holds a surface
        // format, a mip level count and the pixel data of each level, so none of these textures
        // has any image content.
        Save(assetName, x => x.Object("Texture2DReader", w => { w.Write(width); w.Write(height); }));
    }

    /// <summary>Only the default character '?', half as wide as the line is high.</summary>
    static void Font(string assetName, int lineSpacing)
    {
        Save(assetName, x => x.Object("SpriteFontReader", w =>
        {
            w.Write(lineSpacing);
            w.Write(0f);
            w.Write('?');
            w.Write(1);
            w.Write('?');
            w.Write(lineSpacing / 2);
            w.Write(lineSpacing);
        }));
    }

    static void WriteEffect(Xnb x, params string[] lines)
    {
        x.Object("EffectReader", w => w.Write(string.Join("\n", lines)));
    }

    const string LightArray = "param light[4] {Position,DiffuseColor,SpecularColor,SpecularPower,Attenuation}";

    /// <summary>One part (a blank quad) with SkinModelEffect's parameters; 16 bones; the take "Take 001" raises the thumb.</summary>
    static void Hand(string assetName, int side)
    {
        string[] fingers = { "thumb", "index", "middle", "ring", "pinky" };
        List<string> names = new List<string> { "hand" };
        List<int> parents = new List<int> { -1 };
        List<Vector3> offsets = new List<Vector3> { Vector3.Zero };
        for (int finger = 0; finger < fingers.Length; finger++)
        {
            for (int joint = 1; joint <= 3; joint++)
            {
                names.Add(fingers[finger] + "_" + joint);
                parents.Add(joint == 1 ? 0 : names.Count - 2);
                offsets.Add(joint == 1 ? new Vector3(side * (finger * 1.2f - 2.4f), finger == 0 ? 2 : 4, 0) : new Vector3(0, 1.5f, 0));
            }
        }
        List<Matrix4x4> bindPose = new List<Matrix4x4>();
        List<Matrix4x4> inverseBindPose = new List<Matrix4x4>();
        List<Vector3> bindPositions = new List<Vector3>();
        for (int bone = 0; bone < names.Count; bone++)
        {
            bindPositions.Add(offsets[bone] + (parents[bone] < 0 ? Vector3.Zero : bindPositions[parents[bone]]));
            bindPose.Add(Matrix4x4.CreateTranslation(offsets[bone]));
            inverseBindPose.Add(Matrix4x4.CreateTranslation(-bindPositions[bone]));
        }
        TimeSpan duration = TimeSpan.FromMilliseconds(500);
        List<(int Bone, TimeSpan Time, Matrix4x4 Transform)> keyframes = new List<(int, TimeSpan, Matrix4x4)>();
        for (int milliseconds = 0; milliseconds <= 500; milliseconds += 100)
        {
            for (int bone = 1; bone <= 3; bone++)
            {
                float angle = MathF.PI / 3 * milliseconds / 500;
                keyframes.Add((bone, TimeSpan.FromMilliseconds(milliseconds), Matrix4x4.CreateRotationX(angle) * bindPose[bone]));
            }
        }

        Save(assetName, x => x.Object("SkinningModel.SkinModelReader", w =>
        {
            int effect = x.Share(s => WriteEffect(s, "technique SkinModelTechnique P0", "technique SkinModelWithShadowTechnique P0",
                "technique Depth_Skin_LS_Technique P0", "technique Depth_Skin_SS_Technique P0", "param World", "param ViewProjection",
                "param ViewProjectionTexture", "param EyePosition", "param AmbientColor", LightArray, "param Texture",
                "param SpecularTexture", "param SpecularMapEnable", "param SkinTexture", "param CubeTexture", "param CubeMapEnable",
                "param EnvMaskTexture", "param EnvMaskEnable", "param Alpha", "param LightViewProjection",
                "param LightViewProjectionTexture", "param ShadowTexture", "param depthBias"));
            w.Write(1);
            Part(x, effect);
            x.Object("SkinningModel.SkinDataReader", _ =>
            {
                x.Object("DictionaryReader[System.String,SkinningModel.AnimationTake]", _ =>
                {
                    w.Write(1);
                    WriteString(x, "Take 001");
                    x.Object("SkinningModel.AnimationTakeReader", _ =>
                    {
                        WriteString(x, "Take 001");
                        x.Object("TimeSpanReader", _ => w.Write(duration.Ticks));
                        WriteList(x, "SkinningModel.Keyframe", keyframes, keyframe => x.Object("SkinningModel.KeyframeReader", _ =>
                        {
                            x.Object("Int32Reader", _ => w.Write(keyframe.Bone));
                            x.Object("TimeSpanReader", _ => w.Write(keyframe.Time.Ticks));
                            WriteMatrix(x, keyframe.Transform);
                        }));
                    });
                });
                WriteList(x, "Microsoft.Xna.Framework.Matrix", bindPose, matrix => WriteMatrix(x, matrix));
                WriteList(x, "Microsoft.Xna.Framework.Matrix", inverseBindPose, matrix => WriteMatrix(x, matrix));
                WriteList(x, "System.Int32", parents, parent => x.Object("Int32Reader", _ => w.Write(parent)));
                WriteList(x, "System.String", names, name => WriteString(x, name));
            });
        }));
    }

    /// <summary>Two parts (blank quads) sharing one effect with StandardModelEffect's parameters; no tag.</summary>
    static void Room(string assetName)
    {
        Save(assetName, x => x.Object("StandardModelLibrary.StandardModelReader", w =>
        {
            int effect = x.Share(s => WriteEffect(s, "technique StandardLightingTechnique P0", "technique StandardLightingDepthTechnique P0",
                "technique StandardLightingDepth_SS_Technique P0", "param World", "param ViewProjection", "param ViewProjectionTexture",
                "param EyePosition", "param AmbientColor", LightArray, "param directionalLight {Direction,DiffuseColor,SpecularColor,SpecularPower}",
                "param NormalMapEnable", "param NormalTexture", "param Alpha", "param depthBias", "param ShadowTexture",
                "param shadowMapSize", "param LightViewProjection", "param LightViewProjectionTexture"));
            w.Write(2);
            Part(x, effect);
            Part(x, effect);
            w.Write7BitEncodedInt(0);
        }));
    }

    /// <summary>As SkinModelPart and StandardModelPart read it: a quad of blank vertices.</summary>
    static void Part(Xnb x, int effect)
    {
        BinaryWriter w = x.Writer;
        short[] indices = { 0, 1, 2, 0, 2, 3 };
        w.Write(4);
        w.Write(indices.Length);
        w.Write(VertexStride);
        x.Object("VertexDeclarationReader", _ => w.Write("VertexPositionTexture"));
        x.Object("VertexBufferReader", _ => { w.Write(4 * VertexStride); w.Write(new byte[4 * VertexStride]); });
        x.Object("IndexBufferReader", _ =>
        {
            w.Write(false);
            w.Write(indices.Length * sizeof(short));
            foreach (short index in indices)
            {
                w.Write(index);
            }
        });
        w.Write7BitEncodedInt(effect);
    }

    static void WriteString(Xnb x, string value)
    {
        x.Object("StringReader", w => w.Write(value));
    }

    static void WriteMatrix(Xnb x, Matrix4x4 m)
    {
        x.Object("MatrixReader", w =>
        {
            foreach (float value in new[] { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 })
            {
                w.Write(value);
            }
        });
    }

    static void WriteList<T>(Xnb x, string elementType, List<T> items, Action<T> writeItem)
    {
        x.Object("ListReader[" + elementType + "]", w =>
        {
            w.Write(items.Count);
            items.ForEach(writeItem);
        });
    }
}

/// <summary>One .xnb file being written (layout: see ContentReader.cs of the stand-in).</summary>
sealed class Xnb
{
    readonly List<string> readers = new List<string>();
    readonly List<Action> sharedResources = new List<Action>();
    readonly MemoryStream body = new MemoryStream();

    public Xnb()
    {
        Writer = new BinaryWriter(body);
    }

    public BinaryWriter Writer { get; private set; }

    /// <summary>An object: the number of its reader, then what writeValue writes.</summary>
    public void Object(string reader, Action<BinaryWriter> writeValue)
    {
        if (!readers.Contains(reader))
        {
            readers.Add(reader);
        }
        Writer.Write7BitEncodedInt(readers.IndexOf(reader) + 1);
        writeValue(Writer);
    }

    /// <summary>A shared resource, written after the asset; gives the number that refers to it.</summary>
    public int Share(Action<Xnb> writeObject)
    {
        sharedResources.Add(() => writeObject(this));
        return sharedResources.Count;
    }

    public void Save(string path)
    {
        sharedResources.ForEach(write => write());
        using (BinaryWriter file = new BinaryWriter(File.Create(path)))
        {
            // A real XNA file follows these four bytes with a format version byte, a flags byte
            // and the total file size. It also gives each reader a version number after its name,
            // and names readers by full type name rather than the short names used here. This
            // layout has none of these.
            file.Write(Encoding.ASCII.GetBytes("XNBw"));
            file.Write7BitEncodedInt(readers.Count);
            readers.ForEach(file.Write);
            file.Write7BitEncodedInt(sharedResources.Count);
            file.Write(body.ToArray());
        }
    }
}
