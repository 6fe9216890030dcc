/*
 * xUnit tests that drive the toolkit wrappers directly, without the host: material and plant XML
 * round trips, read-only wrappers, mappings, a small raytrace, sun angles and the farm's job
 * folder. XML passes between writer and reader as a byte array, so RoundTrip and the plant test
 * write, close to bytes and read back. Most toolkit calls here report success as 1 and failure as
 * 0.
 */
using System;
using System.Collections.Generic;
using ArNxtToolkit;
using MIROZO;
using Xunit;

public class ToolkitTests
{
    /// <summary>
    /// Writes m to XML, reads the bytes back into into, and returns the XML text; each step must
    /// return 1.
    /// </summary>
    static string RoundTrip(MArMaterial m, MArMaterial into)
    {
        var w = new MArXmlWriter();
        Assert.Equal(1, w.Init(""));
        Assert.Equal(1, m.Write(w, true));
        byte[] bytes = w.CloseToByteArray();
        var r = new MArXmlReader();
        Assert.Equal(1, r.Init(bytes));
        Assert.Equal(1, into.Read(r, null));
        return System.Text.Encoding.UTF8.GetString(bytes);
    }

    [Fact]
    public void MaterialWrittenAndReadBackKeepsTreeAndLeaves()
    {
        var m = new MArMaterial();
        m.Name = "Brick";
        m.Template = 3;
        m.Color = new ArNxtColor(1f, 0.5f, 0.25f, 1f);
        // Making a blend node turns the material into a tree; the name and colour set before it
        // end up on the left leaf read back below.
        m.CreateNode((int)MArMaterial.kNodeType.kBlend);
        m.Blend = 0.3f;
        // Moving to the right child gives level 1 and path 1; the shininess and image set next
        // belong to that child only.
        Assert.Equal(1, m.SetMaterialTreePtr(MArMaterial.kPtrPos.kRight));
        Assert.Equal(1u, m.PtrLevel);
        Assert.Equal(1u, m.PtrPath);
        m.Shininess = 0.75f;
        var img = new MArMaterialImage();
        img.TileX = 2.5f;
        m.SetImage(1, img);
        // The pointer goes back to the root before writing, so the root node is written first.
        m.SetMaterialTreePtr(MArMaterial.kPtrPos.kRoot);

        var back = new MArMaterial();
        RoundTrip(m, back);
        Assert.Equal(3, back.Template);
        Assert.False(back.IsLeaf);
        Assert.Equal((int)MArMaterial.kNodeType.kBlend, back.NodeType);
        Assert.Equal(0.3f, back.Blend);
        back.SetMaterialTreePtr(MArMaterial.kPtrPos.kLeft);
        Assert.True(back.IsLeaf);
        Assert.Equal("Brick", back.Name);
        Assert.Equal(0.5f, back.Color.m_g);
        // Shininess was set only on the right child, so the left leaf reads 0.
        Assert.Equal(0f, back.Shininess);
        // Going to the parent and then the right child reaches the node holding shininess and
        // image slot 1.
        back.SetMaterialTreePtr(MArMaterial.kPtrPos.kParent);
        back.SetMaterialTreePtr(MArMaterial.kPtrPos.kRight);
        Assert.Equal(0.75f, back.Shininess);
        Assert.True(back.ImageExists(1));
        Assert.False(back.ImageExists(0));
        Assert.Equal(2.5f, back.TileX(1));
        Assert.Contains("<material", back.ToXMLString(false));
    }

    [Fact]
    public void ReadOnlyWrappersThrowConstExceptionOnWrite()
    {
        var m = new MArMaterial();
        m.Shininess = 0.5f;
        // Wrapping the same native pointer with these flags gives a wrapper that reads values but
        // throws ConstException on every write tried below.
        MArMaterial ro = MArMaterial.WrapNativePointer(m.InternalPointer, true, false);
        Assert.Equal(0.5f, ro.Shininess);
        Assert.Throws<ConstException>(() => ro.Shininess = 1f);
        Assert.Throws<ConstException>(() => ro.PreviewScale = 1f);
        var map = MArMapping.WrapNativePointer(new MArMapping().InternalPointer, true, false);
        Assert.Throws<ConstException>(() => map.Init(2));
        var inst = MArInstance.WrapNativePointer(new MArInstance().InternalPointer, true, false);
        Assert.Throws<ConstException>(() => inst.set_Material(1, true));
    }

    [Fact]
    public void ReadOnlyWrappersReadTheNativeValues()
    {
        var map = new MArMapping();
        map.Init((int)MArMapping.kType.kPlanar);
        // The origin is set after Init, so it survives; the read-only wrapper sees the native
        // value.
        map.Origin = new ArNxt3fPoint(1, 2, 3);
        var ro = MArMapping.WrapNativePointer(map.InternalPointer, true, false);
        Assert.Equal(2f, ro.Origin.m_y);
        // A planar mapping starts with its z axis at (0, 0, 1), its x axis at (1, 0, 0) and no
        // matrix.
        Assert.Equal(1f, ro.ZAxis.m_z);
        Assert.Equal(1f, ro.XAxis.m_x);
        Assert.Equal((int)MArMapping.kType.kPlanar, ro.Type);
        Assert.False(ro.HasMatrix);
        var m = new MArMaterial();
        m.CreateNode((int)MArMaterial.kNodeType.kBlend);
        Assert.Equal((int)MArMaterial.kNodeType.kBlend, MArMaterial.WrapNativePointer(m.InternalPointer, true, false).NodeType);
    }

    [Fact]
    public void CameraFlagsAreDistinctBits()
    {
        // The two flags share no bit, so their AND is 0.
        Assert.Equal(0, (int)MArView.kCameraFlags.kFixedResolution & (int)MArView.kCameraFlags.kFixedAspectRatio);
    }

    [Fact]
    public void MappingInitSetsTypeAndDefaultFrame()
    {
        var map = new MArMapping();
        map.Origin = new ArNxt3fPoint(1, 2, 3);
        // Init resets the frame, so the origin set just before returns to 0.
        Assert.Equal(1, map.Init((int)MArMapping.kType.kPlanar));
        Assert.Equal((int)MArMapping.kType.kPlanar, map.Type);
        Assert.Equal(0f, map.Origin.m_x);
        Assert.Equal(1f, map.ZAxis.m_z);
        Assert.Equal(1f, map.XAxis.m_x);
        Assert.False(map.HasMatrix);
        // An unknown type such as 99 makes Init return 0.
        Assert.Equal(0, map.Init(99));
    }

    [Fact]
    public void RaytraceShowsMaterialColourOnTriangleAndBackgroundElsewhere()
    {
        var doc = new MArDoc();
        doc.SetBackgroundColor(new ArNxtColor(0f, 0f, 1f, 1f), 0, 0);
        var red = new MArMaterial();
        red.Color = new ArNxtColor(1f, 0f, 0f, 1f);
        // A triangle in group 1, placed into the scene by an instance moved 2 along y.
        int g = doc.NewGroup();
        var tri = new[] { new ArNxt3fPoint(-1, 0, -1), new ArNxt3fPoint(1, 0, -1), new ArNxt3fPoint(-1, 0, 1) };
        Assert.Equal(0, doc.AddMesh(g, tri, new[] { new ArNxt3i(0, 1, 2) }, red));
        var move = ArNxt4x4fMatrix.Identity();
        // Row 1, column 3 is the y translation, so the triangle at y = 0 is placed at y = 2.
        move[1, 3] = 2f;
        Assert.Equal(1, new MArInstance().Init(doc, 0, g, move, ArNxt4x4fMatrix.Identity()));
        Assert.Equal(1, doc.NumFaces);

        var view = new MArView(doc);
        // The eye at y = -2 looks along +y with z up, facing the triangle from 4 units away.
        view.Eye = new ArNxt3fPoint(0, -2, 0);
        view.ViewDirection = new ArNxt3fVector(0, 1, 0);
        view.UpVector = new ArNxt3fVector(0, 0, 1);
        view.FOV = 60f;
        view.SetPixelRes(20, 20);
        var actions = new List<int>();
        view.RaytraceNotify += n => { actions.Add(n.Action); return 1; };
        Assert.Equal(1, view.StartRaytracing(false));
        // Polls up to 500 times at 10 ms, about 5 s, for the raytrace to finish.
        for (int i = 0; i < 500 && view.IsRaytracing; i++) System.Threading.Thread.Sleep(10);
        Assert.False(view.IsRaytracing);
        Assert.True(view.RaytraceImageExists);
        Assert.Contains((int)MArRaytraceNotify.EActionType.eProgress, actions);
        // The last notification must be the completed pass.
        Assert.Equal((int)MArRaytraceNotify.EActionType.eCompletedPass, actions[actions.Count - 1]);

        ArNxtColor c = new ArNxtColor(), lum = new ArNxtColor();
        // The triangle's corners (-1,-1), (1,-1) and (-1,1) in x and z cover the lower-left half
        // of the image.
        Assert.True(view.GetPixel(7, 12, ref c, ref lum)); // lower left: on the triangle
        Assert.Equal(1f, c.m_r);
        Assert.Equal(0f, c.m_b);
        Assert.True(view.GetPixel(15, 3, ref c, ref lum)); // upper right: background
        Assert.Equal(0f, c.m_r);
        Assert.Equal(1f, c.m_b);
        // x = 20 is outside the 0..19 columns, so GetPixel fails.
        Assert.False(view.GetPixel(20, 0, ref c, ref lum));

        using (var dib = new MArDibSection(20, 20, 24))
        {
            Assert.True(view.DisplayRaytracingInDibSection(dib, true));
            unsafe
            {
                // Image row 12 is DIB row 20 - 1 - 12 = 7; byte 2 is red and byte 0 is blue.
                byte* row = (byte*)dib.Bits + (20 - 1 - 12) * dib.Linelen + 7 * 3; // bottom-up rows, BGR
                Assert.Equal(255, row[2]);
                Assert.Equal(0, row[0]);
            }
        }
        view.Dispose();
    }

    [Fact]
    public void PlantDefinitionWrittenAndReadBackMakesAPlant()
    {
        var def = new MArPlantDef();
        def.SetType("broadleaf");
        def.TrunkHeight = 3f;
        def.Leaves = 40;
        def.LeafTexture = "leaf.png";
        var w = new MArXmlWriter();
        Assert.True(w.Init("") > 0);
        Assert.Equal(1, def.Write(w));
        byte[] bytes = w.CloseToByteArray();

        var plant = new MArPlant();
        // Init builds the plant from the definition's XML; XML without a plant definition makes it
        // return 0.
        Assert.Equal(1, plant.Init(bytes));
        Assert.Equal("broadleaf", plant.PlantDef.Type());
        Assert.Equal(3f, plant.PlantDef.TrunkHeight);
        Assert.Equal(40, plant.PlantDef.Leaves);
        Assert.Equal("leaf.png", plant.PlantDef.LeafTexture);
        Assert.Contains("<plantdef", plant.ToXMLString(false));
        Assert.Equal(0, new MArPlant().Init(System.Text.Encoding.UTF8.GetBytes("<ArXml/>")));

        var doc = new MArDoc();
        Assert.Equal(0, doc.AddPlant(0, plant, null));
        Assert.Equal(24, doc.NumFaces); // trunk box and crown box
    }

    [Fact]
    public void SunAnglesFollowDateTimeAndPlace()
    {
        float az = 0, alt = 0;
        var tk = new MArToolkit();
        // Equator at the March equinox, local noon on the time-zone meridian: sun near the zenith.
        tk.SolarAngleCalculator(80, 12 * 60, 0, 0f, 0f, 0f, ref az, ref alt);
        Assert.InRange(alt, 1.5f, 1.5708f);
        // Seattle, 1 July, 9:00 daylight time: morning sun in the east (negative: counter-clockwise from north), 30..50 degrees up.
        tk.SolarAngleCalculator(182, 9 * 60, 1, 47.45f, -122.3f, -8f, ref az, ref alt);
        // The angles come back in radians and are converted to degrees before the range checks.
        Assert.InRange(az * 180 / Math.PI, -120, -80);
        Assert.InRange(alt * 180 / Math.PI, 30, 50);

        MArSun sun = new MArDoc().Sun;
        sun.Date = 181; sun.Time = 9 * 60; sun.DaylightTime = true;
        sun.Init();
        // The sun's Init must reproduce exactly the azimuth of the second calculator call, though
        // its Date is 181 where that call passed 182.
        Assert.Equal(az, sun.Azimuth);
        // With Flags set to 1, Init keeps the azimuth set by hand.
        sun.Flags = 1; sun.Azimuth = 0.5f;
        sun.Init();
        Assert.Equal(0.5f, sun.Azimuth);
        Assert.True(tk.IsValidMaterialName("Red brick"));
        // A name containing a slash is rejected.
        Assert.False(tk.IsValidMaterialName("a/b"));
    }

    [Fact]
    public void FarmWritesTheJobFolder()
    {
        // A fresh temp folder, named with a GUID, keeps runs from meeting each other's files.
        string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ToolkitFarm" + Guid.NewGuid().ToString("N"));
        var farm = new MArFarm();
        farm.FarmFolder = root;
        // Opening a task before a job folder exists fails with 0.
        Assert.Equal(0, farm.OpenTask(0));
        Assert.Equal(1, farm.CreateJobFolder("Job"));
        var doc = new MArDoc();
        doc.AddMesh(0, new[] { new ArNxt3fPoint(0, 0, 0), new ArNxt3fPoint(1, 0, 0), new ArNxt3fPoint(0, 1, 0) }, new[] { new ArNxt3i(0, 1, 2) }, null);
        Assert.Equal(1, farm.WriteModelFile("model.xml", doc, new MArView(doc)));
        Assert.Equal(1, farm.OpenTask(0));
        Assert.Equal(1, farm.TaskReadDataFile("model.xml"));
        Assert.Equal(0, farm.TaskReadDataFile("missing.xml"));
        Assert.Equal(1, farm.TaskRender(3));
        Assert.Equal(1, farm.TaskSavePng("Job.png", false));
        Assert.Equal(1, farm.CloseTask());
        Assert.Equal(1, farm.StartJob());
        string job = farm.JobFolder;
        Assert.Equal(System.IO.Path.Combine(root, "Job"), job);
        Assert.Contains("<mesh", System.IO.File.ReadAllText(System.IO.Path.Combine(job, "model.xml")));
        // The task file lists one line for each task call, in call order.
        Assert.Equal("read model.xml\nrender 3\nsave-png Job.png\n", System.IO.File.ReadAllText(System.IO.Path.Combine(job, "Tasks", "task_00000.txt")));
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(job, "start.txt")));
        Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(job, "Output")));
        // The temp folder and everything the farm wrote are removed.
        System.IO.Directory.Delete(root, true);
    }
}
