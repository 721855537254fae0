/*
 * Builds a small scene for each kit script, sets its public fields, then drives it with Host frame
 * steps, pointer moves, button presses and axis values, and checks transforms, fields, screen text
 * or console output. Helpers create named objects and a main camera, move the pointer one frame at
 * a time, capture console text and compare vectors within a tolerance. The expected numbers assume
 * each Host frame lasts 1/30 s, as the FPS reading of 30.00 shows, so a frame count divided by 30
 * gives seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The kit's reusable scripts, each attached to objects in a scene of the test's own and run for some frames.
/// </summary>
public partial class KitTests
{
    /// <summary>
    /// Creates an empty object; without a parent it stays at the scene root.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    /// <summary>The main camera at z = -10, looking along +z at the origin.</summary>
    static Camera Cam()
    {
        var cam = Obj("Camera").AddComponent<Camera>();
        // The MainCamera tag lets Camera.main find this camera, so pointer positions project
        // through it.
        cam.gameObject.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        return cam;
    }

    /// <summary>Moves the pointer, optionally presses or releases button 0, and steps one frame.</summary>
    static void Mouse(float x, float y, bool? down = null)
    {
        Host.mousePosition = new Vector3(x, y, 0);
        // With down left null the button keeps its state, so a call without it is a hover or drag
        // frame.
        if (down.HasValue) Host.MouseButton(0, down.Value);
        // Each call costs exactly one frame, which the frame counts in the tests include.
        Host.Step();
    }

    /// <summary>What <paramref name="act"/> writes to the console, errors included.</summary>
    static string Logged(Action act)
    {
        // Both streams go to one writer, so the returned text mixes output and errors in the order
        // written; finally restores them even when the action throws.
        TextWriter output = Console.Out, errors = Console.Error;
        var log = new StringWriter();
        Console.SetOut(log);
        Console.SetError(log);
        try { act(); }
        finally { Console.SetOut(output); Console.SetError(errors); }
        return log.ToString();
    }

    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        // Checks the distance between the vectors, so the tolerance bounds the whole error, not
        // each axis separately.
        Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + " got " + actual);
    }

    [Fact]
    public void AutoRotate_FlickSpeedsUpAndDampingBringsItBack()
    {
        AutoRotate spin = null;
        TestWorld.Scene(() =>
        {
            Cam();
            spin = Obj("Cube").AddComponent<AutoRotate>();
            spin.mouseEnabled = true;
            spin.rotateAngle = new Vector3(0, 0, 30);
        });
        // One frame lets the component start before any input arrives.
        Host.Frames(1);
        // A press that misses the object starts no flick.
        Mouse(50, 50, true);
        Mouse(10, 50, false);
        // 1 is the resting speed that damping returns to below.
        Assert.Equal(1f, spin.rotateSpeed.z);

        // The screen centre looks straight at the cube at the origin, so this press hits it.
        Mouse(640, 360, true);
        Host.Frames(4);
        // A 200 px drag to the left over about five frames.
        Mouse(440, 360, false);
        Assert.True(spin.rotateSpeed.z > 1000, "speed " + spin.rotateSpeed.z);
        // 400 frames (about 13 s) is long enough for damping to bring the speed back to 1.
        Host.Frames(400);
        Assert.Equal(1f, spin.rotateSpeed.z);
        float z = spin.transform.eulerAngles.z;
        Host.Step();
        // At speed 1 one frame turns the cube by rotateAngle.z times the frame time: 30 × 1/30 = 1
        // degree.
        Assert.Equal(1f, Mathf.DeltaAngle(z, spin.transform.eulerAngles.z), 3);
    }

    [Fact]
    public void AutoSpring_GoesOutToMaxAndBackToMin()
    {
        AutoSpring spring = null;
        TestWorld.Scene(() =>
        {
            spring = Obj("Spring").AddComponent<AutoSpring>();
            spring.MinPosition = new Vector3(0, 0.5f, 0);
            spring.MaxPosition = new Vector3(0, 2, 0);
            spring.transform.localPosition = spring.MinPosition;
        });
        // lowAfterTop starts above any reachable y so Min can lower it. Until y first reaches 1.99
        // (MaxPosition less float error) only the peak is tracked; after that only the lowest y is
        // kept, proving a trip out to 2 followed by a return to about 0.5.
        float top = 0, lowAfterTop = 9;
        for (int i = 0; i < 150; i++)
        {
            Host.Step();
            float y = spring.transform.localPosition.y;
            if (top < 1.99f) top = Mathf.Max(top, y);
            else lowAfterTop = Mathf.Min(lowAfterTop, y);
        }
        Assert.True(top >= 1.99f && lowAfterTop <= 0.52f, "top " + top + " low " + lowAfterTop);
    }

    [Fact]
    public void ElasticRotateBoard_ReleaseEasesBackOverEaseDuration()
    {
        ElasticRotateBoard board = null;
        TestWorld.Scene(() =>
        {
            board = Obj("Board").AddComponent<ElasticRotateBoard>();
            board.senseDir = new Vector3(1, 0, 0);
            board.minRotateAngle = new Vector3(-30, 0, 0);
            board.maxRotateAngle = new Vector3(30, 0, 0);
        });
        // The press frame plus 9 more frames gives 1/3 s before the release.
        Mouse(640, 360, true);
        Host.Frames(9);
        // 100 px in 1/3 s tilts by 300 degrees, clamped to 30.
        Mouse(540, 360, false);
        // Clamped to maxRotateAngle.x.
        Assert.Equal(30f, board.transform.eulerAngles.x, 2);
        Host.Frames(15);
        // Half a second after release the tilt is halved; 16 frames later it is back to 0, about
        // one second in all.
        Assert.Equal(15f, board.transform.eulerAngles.x, 1);
        Host.Frames(16);
        // eulerAngles reads a small negative angle as nearly 360, so DeltaAngle maps it back near
        // 0.
        Assert.Equal(0f, Mathf.DeltaAngle(0, board.transform.eulerAngles.x), 2);
    }

    [Fact]
    public void FixedAxis_HoldsTheFlaggedAxes()
    {
        FixedAxis fix = null;
        TestWorld.Scene(() =>
        {
            fix = Obj("Pole").AddComponent<FixedAxis>();
            // The starting angles are set before the flags, so they are the values the fixed axes
            // hold.
            fix.transform.eulerAngles = new Vector3(10, 20, 30);
            fix.fixX = fix.fixZ = true;
        });
        for (int i = 0; i < 5; i++)
        {
            // Turns 5 degrees on every axis each frame; the step puts the fixed axes back and
            // leaves y free.
            fix.transform.Rotate(new Vector3(5, 5, 5));
            Host.Step();
        }
        Vector3 e = fix.transform.eulerAngles;
        Assert.Equal(10f, e.x, 2);
        Assert.Equal(30f, e.z, 2);
        // y must have moved by more than 10 degrees over the five 5-degree turns, proving the free
        // axis is not held.
        Assert.True(Mathf.Abs(Mathf.DeltaAngle(20, e.y)) > 10, "y " + e.y);
        // With fixAll set, all three axes are held, so the last turn is fully undone.
        fix.fixAll = true;
        fix.transform.Rotate(new Vector3(5, 5, 5));
        Host.Step();
        Near(new Vector3(10, 20, 30), fix.transform.eulerAngles);
    }

    [Fact]
    public void ObjGenerator_SpawnsBatchesInsideItsBox()
    {
        Transform parent = null;
        TestWorld.Scene(() =>
        {
            var prefab = Host.NewPrefab("Rock");
            var gen = Obj("Generator").AddComponent<ObjGenerator>();
            gen.transform.position = new Vector3(100, 0, 0);
            // A 10 × 2 × 10 box centred at x = 100, so spawns must fall within x 95..105, y -1..1
            // and z -5..5, as checked below.
            gen.GetComponent<BoxCollider>().size = new Vector3(10, 2, 10);
            gen.Prefebs.Add(prefab);
            gen.RandomNumRange = new Vector2(2, 4);
            gen.IntervalTimeRange = new Vector2(0.5f, 1f);
            parent = Obj("Rocks").transform;
            gen.ObjParent = parent;
        });
        // Seeded after the scene is built, so the batch sizes and intervals repeat on every run.
        UnityEngine.Random.InitState(5);
        Host.Frames(10);
        // 10 frames is 1/3 s, under the 0.5 s minimum interval, so nothing has spawned yet.
        Assert.Equal(0, parent.childCount);
        Host.Frames(90);
        // After 100 frames (about 3.3 s) at least two batches of the minimum 2 have come, giving
        // at least 4 rocks.
        Assert.True(parent.childCount >= 4, "spawned " + parent.childCount);
        foreach (Transform rock in parent)
        {
            Assert.Equal("Rock(Clone)", rock.name);
            Vector3 p = rock.position;
            Assert.True(p.x >= 95 && p.x <= 105 && p.y >= -1 && p.y <= 1 && p.z >= -5 && p.z <= 5, "at " + p);
        }
    }

    [Fact]
    public void RotateAndZoom_SpinsIdleThenDragsAndZooms()
    {
        RotateAndZoom rz = null;
        Camera cam = null;
        TestWorld.Scene(() =>
        {
            cam = Cam();
            rz = Obj("Model").AddComponent<RotateAndZoom>();
        });
        // 30 frames is one second of idle spin.
        Host.Frames(30);
        // The idle spin turns 30 degrees a second; the camera sits at the nearest distance.
        Assert.Equal(-30f, Mathf.DeltaAngle(0, rz.transform.eulerAngles.y), 1);
        Assert.Equal(-2f, cam.transform.position.z, 3);

        // With the button held, one frame of Mouse X 2 turns the model from -30 to -80 degrees,
        // and a scroll of -0.5 pulls the camera from -2 to -7.
        Host.SetAxis("Mouse X", 2);
        Host.SetAxis("Mouse ScrollWheel", -0.5f);
        Host.MouseButton(0, true);
        Host.Step();
        Assert.Equal(-80f, Mathf.DeltaAngle(0, rz.transform.eulerAngles.y), 1);
        Assert.Equal(-7f, cam.transform.position.z, 3);
        // The button stays down, so with no pointer motion the model holds at -80 instead of
        // resuming its idle spin.
        Host.SetAxis("Mouse X", 0);
        Host.Frames(10);
        Assert.Equal(-80f, Mathf.DeltaAngle(0, rz.transform.eulerAngles.y), 1);
    }

    [Fact]
    public void RotateAroundObj_FlickTurnsAroundTheTarget()
    {
        RotateAroundObj orbit = null;
        TestWorld.Scene(() =>
        {
            Cam();
            var target = Obj("Target");
            orbit = Obj("Moon").AddComponent<RotateAroundObj>();
            orbit.target = target.transform;
            orbit.rotateMoveDir = CommonEnum.Axis.X;
            orbit.angleRange = new Vector2(-Mathf.PI, Mathf.PI);
            orbit.dis = 5;
            orbit.isMouseOn = true;
            // Angle 0 puts the orbiter at distance 5 along +z from the target, as the first check
            // confirms.
            orbit.setAngle(0, true);
        });
        Near(new Vector3(0, 0, 5), orbit.transform.position);
        Mouse(640, 360, true);
        Host.Frames(14);
        // 40 px in 0.5 s: 80 px/s of a 1280 px screen turns a 16th of the range, over 0.24 s.
        Mouse(600, 360, false);
        // The 0.24 s turn takes about 7 frames, so it has finished within these 10.
        Host.Frames(10);
        float angle = Mathf.PI / 8;
        // The range spans 2π, and a 16th of it is π/8.
        Assert.Equal(angle, orbit.angle, 3);
        Near(new Vector3(5 * Mathf.Sin(angle), 0, 5 * Mathf.Cos(angle)), orbit.transform.position);
        // The orbiter faces its target at the origin, so its forward is its position reversed and
        // normalized.
        Near(-orbit.transform.position.normalized, orbit.transform.rotation * Vector3.forward);
    }

    [Fact]
    public void RotateAroundObj_RangeClampsOrLoops()
    {
        RotateAroundObj orbit = null;
        TestWorld.Scene(() =>
        {
            orbit = Obj("Moon").AddComponent<RotateAroundObj>();
            orbit.target = Obj("Target").transform;
            orbit.angleRange = new Vector2(0, 1);
            orbit.dis = 2;
        });
        // Outside the 0..1 range, 1.5 is clamped to the upper end.
        orbit.setAngle(1.5f);
        Assert.Equal(1f, orbit.angle);
        // A NaN angle leaves the last valid angle in place.
        orbit.setAngle(float.NaN);
        Assert.Equal(1f, orbit.angle);
        // With Loop on, 1.5 past the upper end comes back as the lower end 0 instead of being
        // clamped.
        orbit.Loop = true;
        orbit.setAngle(1.5f);
        Assert.Equal(0f, orbit.angle);
        // The new distance applies at once: at angle 0 the orbiter sits at x = 3.
        orbit.setDistance(3);
        Assert.Equal(3f, orbit.transform.position.x, 3);
    }

    [Fact]
    public void RotateAroundTarget_ArcPassesThroughItsEndsOnEveryAxis()
    {
        // One start/end pair per rotation axis, indexed by the axis' enum value 0 to 2.
        var ends = new[]
        {
            new[] { new Vector3(10, 5, -3), new Vector3(10, 5, 3) },
            new[] { new Vector3(11, 3, -2), new Vector3(11, 3, 4) },
            new[] { new Vector3(12, 4, 0), new Vector3(12, 8, 0) },
        };
        var arcs = new RotateAroundTarget[3];
        TestWorld.Scene(() =>
        {
            var target = Obj("Target").transform;
            target.position = new Vector3(10, 3, 0);
            for (int i = 0; i < 3; i++)
            {
                arcs[i] = Obj("Orbiter" + i).AddComponent<RotateAroundTarget>();
                arcs[i].target = target;
                // Casting 0, 1 and 2 selects each of the three axes in turn.
                arcs[i]._rotateAxis = (CommonEnum.Axis)i;
                arcs[i].startPosition = ends[i][0];
                arcs[i].endPosition = ends[i][1];
            }
        });
        for (int i = 0; i < 3; i++)
        {
            arcs[i].setPosition(0, true);
            Near(ends[i][0], arcs[i].transform.position);
            // Setting curPosition moves the transform at once, without a frame step.
            arcs[i].curPosition = 1;
            Near(ends[i][1], arcs[i].transform.position);
            // Halfway the arc bulges off the chord by half the chord (a half circle).
            arcs[i].curPosition = 0.5f;
            Vector3 chord = ends[i][1] - ends[i][0];
            // For the first pair the chord is 6 long, so at its middle the arc stands 3 from the
            // chord's midpoint.
            Assert.Equal(chord.magnitude / 2, (arcs[i].transform.position - (ends[i][0] + ends[i][1]) / 2).magnitude, 3);
        }
        // With the ends swapped, position 0 is still the start.
        for (int i = 0; i < 3; i++)
        {
            // The start is set before the end, and the next check shows position 0 follows the new
            // start.
            arcs[i].setStartPosition(ends[i][1]);
            arcs[i].setEndPosition(ends[i][0]);
            arcs[i].setPosition(0, true);
            Near(ends[i][1], arcs[i].transform.position);
        }
        // An offset that moves the rotation centre keeps the path on its ends.
        arcs[1].isOffsetChangeRotatePoint = true;
        // The offset moves the centre while the end position is kept, as the next check shows.
        arcs[1].setOffset(new Vector3(0, 0, 1));
        Near(ends[1][1], arcs[1].transform.position);
        // Added before its target is set, it wakes without an error.
        Assert.Empty(Logged(() => Obj("Late").AddComponent<RotateAroundTarget>()));
    }

    [Fact]
    public void SmoothFollow_SettlesBehindAndAboveTheTarget()
    {
        Transform target = null, cam = null;
        TestWorld.Scene(() =>
        {
            target = Obj("Car").transform;
            var follow = Obj("Camera").AddComponent<SmoothFollow>();
            follow.target = target;
            follow.transform.position = new Vector3(20, 0, 0);
            cam = follow.transform;
        });
        // 90 frames (3 s) lets the damped follow settle.
        Host.Frames(90);
        // With the target at the origin the camera settles 10 behind it and 5 above it.
        Near(new Vector3(0, 5, -10), cam.position, 0.05f);
        Near(-cam.position.normalized, cam.rotation * Vector3.forward, 0.01f);
        // Turned 90 degrees about y, the target's back points along -x, so the camera settles at
        // (-10, 5, 0).
        target.eulerAngles = new Vector3(0, 90, 0);
        Host.Frames(90);
        Near(new Vector3(-10, 5, 0), cam.position, 0.05f);
    }

    [Fact]
    public void SmoothFollow3D_DampsFreeAxesAndSnapsLockedOnes()
    {
        Transform target = null, cam = null;
        TestWorld.Scene(() =>
        {
            target = Obj("Ball").transform;
            target.position = new Vector3(10, 4, 0);
            var follow = Obj("Camera").AddComponent<SmoothFollow3D>();
            follow.followTarget = follow.lookAtTarget = target;
            // A 1 on y locks that axis; x and z stay damped.
            follow.lockAxis = new Vector3(0, 1, 0);
            cam = follow.transform;
        });
        Host.Step();
        // After one frame the locked y has snapped to 4 while x has only moved part of the way
        // from 0 towards 10.
        Assert.Equal(4f, cam.position.y);
        Assert.InRange(cam.position.x, 0.01f, 9f);
        Host.Frames(90);
        Near(target.position, cam.position);
        // Without a look-at target a frame must still run with nothing logged.
        cam.GetComponent<SmoothFollow3D>().lookAtTarget = null;
        Assert.Empty(Logged(Host.Step));
    }

    static void LineScene(TouchLine line)
    {
        TestWorld.Scene(() =>
        {
            Cam();
            var seg = Host.NewPrefab("LineSeg");
            seg.AddComponent<LineRenderer>();
            // The segment prefab is registered under the resource path the line loads from.
            Host.RegisterResource("TouchLine/LineSegObj", seg);
        });
        // Called after the scene is built, so the camera and the segment resource already exist.
        line.InitTouchLine();
    }

    [Fact]
    public void TouchLine_ClosedLoopHoldsPointAndBounds()
    {
        var line = new TouchLine();
        LineScene(line);
        // Sets the pointer and adds a point without stepping a frame.
        Action<float, float> touch = (x, y) => { Host.mousePosition = new Vector3(x, y, 0); line.GenerateTouchLine(); };
        // The four corners of a 200 px square around the screen centre.
        touch(540, 260);
        touch(740, 260);
        touch(740, 460);
        touch(540, 460);
        // Four corners give only three strokes, which do not close the loop.
        Assert.False(line.IsLinesClosed());
        // The last stroke crosses the first one.
        touch(600, 200);
        Assert.Equal(4, line.lineRenderList.Count);
        Assert.True(line.IsLinesClosed());
        // The screen centre projects onto the origin, which lies inside the square.
        Assert.True(line.IsPointInPolygon(Vector3.zero));
        Assert.False(line.IsPointInPolygon(new Vector3(-5, -2, 0)));
        Assert.True(line.IsBoundsInPolygon(new Bounds(Vector3.zero, Vector3.one * 0.5f)));
        Assert.False(line.IsBoundsInPolygon(new Bounds(Vector3.zero, Vector3.one * 6)));
        // A sharp V is an open stroke.
        line.ReleaseLineParams(true);
        touch(600, 460);
        touch(640, 260);
        touch(620, 460);
        Assert.False(line.IsLinesClosed());
    }

    [Fact]
    public void TouchLine_StraightModeKeepsOneSegment()
    {
        var line = new TouchLine();
        LineScene(line);
        line.SetStraightLine(true);
        for (int i = 0; i < 5; i++)
        {
            Host.mousePosition = new Vector3(500 + 40 * i, 300, 0);
            // Only the first point is recorded as the start of the straight line.
            if (i == 0) line.SetFirstTouchPoint(line.GetScreenToWorldPoint());
            line.GenerateTouchLine();
            Host.Step();
        }
        // Straight mode leaves exactly one segment in the scene after five touches.
        LineRenderer seg1 = (LineRenderer)Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(LineRenderer)));
        // From the first touch to the last, 160 px apart on screen.
        Vector3 a = TouchLine.GetScreenPoint(seg1.bounds.min), b = TouchLine.GetScreenPoint(seg1.bounds.max);
        // The touches run from x = 500 to 500 + 40 × 4 = 660.
        Assert.Equal(500f, Mathf.Min(a.x, b.x), 1);
        Assert.Equal(660f, Mathf.Max(a.x, b.x), 1);
        // The line lies 10 in front of the camera, on the plane z = 0.
        Assert.Equal(10f, a.z, 3);
        Assert.False(line.IsLinesClosed());
    }

    [Fact]
    public void IceSlot_WeightedRollStopsWithTheChosenItemFirst()
    {
        IceSlot slot = null;
        TestWorld.Scene(() =>
        {
            var go = Obj("Slot");
            slot = go.AddComponent<IceSlot>();
            slot.ItemHeight = 100;
            slot.Items = new Transform[5];
            for (int i = 0; i < 5; i++) slot.Items[i] = Obj("Item" + i, go.transform).transform;
            // Only item 3 has any weight, so the roll must choose it.
            slot.Rates = new float[] { 0, 0, 0, 1, 0 };
        });
        // Seeded so the roll repeats on every run.
        UnityEngine.Random.InitState(3);
        bool done = false;
        Assert.Equal(3, slot.StartRoll(-1, () => done = true));
        for (int f = 0; f < 60; f++)
        {
            Host.Step();
            // The rows roll ItemHeight apart.
            var ys = Array.ConvertAll(slot.Items, t => t.localPosition.y);
            Array.Sort(ys);
            // Sorting the y values makes the spacing check independent of which row is on top.
            for (int i = 1; i < 5; i++) Assert.Equal(100f, ys[i] - ys[i - 1], 2);
        }
        // Still rolling after 60 frames (2 s).
        Assert.False(done);
        Host.Frames(300);
        Assert.True(done);
        // Item i ends at 100 × ((i + 2) % 5): item 3 at 0, item 4 at 100, item 0 at 200, item 1 at
        // 300, item 2 at 400, so the chosen item comes first.
        for (int i = 0; i < 5; i++) Assert.Equal(100f * ((i + 2) % 5), slot.Items[i].localPosition.y, 3);
        // Rolled to the same item again, it comes back to 0 instead of snapping there from a row away.
        done = false;
        float y = 0;
        slot.StartRoll(-1, () => done = true, 3);
        // y keeps item 3's position from the frame before the roll ends; being within StopSpeed of
        // 0 shows it eased in rather than jumping from a row away.
        for (int f = 0; f < 300 && !done; f++) { y = slot.Items[3].localPosition.y; Host.Step(); }
        Assert.True(done);
        Assert.InRange(y, -slot.StopSpeed, slot.StopSpeed);
    }

    /// <summary>A panel of 10 rows of 100 that shows 3, over a container laid out downwards.</summary>
    static IceScrollPanel ScrollScene(out Transform content)
    {
        IceScrollPanel scroll = null;
        Transform c = null;
        TestWorld.Scene(() =>
        {
            Cam();
            var panel = Obj("Panel");
            c = Obj("Content", panel.transform).transform;
            for (int i = 0; i < 10; i++) Obj("item" + i, c);
            // Rows of 100 × 100, laid out downwards from 0.
            c.gameObject.AddComponent<IceItemContainer>().ItemSize = new Vector2(100, 100);
            scroll = panel.AddComponent<IceScrollPanel>();
            scroll.ScrollContent = c;
            // 300 of height shows three rows of 100.
            scroll.activeArea = new Vector2(100, 300);
        });
        // A lambda cannot capture an out parameter, so the content is passed out through the local
        // c.
        content = c;
        return scroll;
    }

    [Fact]
    public void IceScrollPanel_DragAndFlickScrollThenRollBackInside()
    {
        Transform content;
        IceScrollPanel scroll = ScrollScene(out content);
        scroll.mouseEnabled = true;
        Host.Step();
        // The fourth row stands 3 × 100 below the first.
        Assert.Equal(-300f, content.Find("item3").localPosition.y);
        Mouse(640, 360, true);
        Mouse(640, 460);
        // The rows follow the 100 px drag exactly.
        Assert.Equal(100f, content.localPosition.y);
        // A further 100 px in one frame at release starts a flick.
        Mouse(640, 560, false);
        Host.Frames(10);
        // The glide carries the rows past the end bound before they roll back.
        Assert.True(content.localPosition.y > 700, "y " + content.localPosition.y);
        Host.Frames(40);
        // The end bound: 10 rows minus the 3 shown, of 100 each.
        Assert.Equal(700f, content.localPosition.y, 2);
        // A press during a glide stops it: the rows follow the cursor.
        Mouse(640, 360, true);
        Mouse(640, 460);
        Mouse(640, 560, false);
        Host.Frames(2);
        // Two frames into the glide the press catches the rows.
        Mouse(640, 360, true);
        float y = content.localPosition.y;
        Mouse(640, 400);
        // The rows move with the 40 px of pointer travel.
        Assert.Equal(y + 40, content.localPosition.y, 2);
        // A still tap stops rows gliding past the end, which then roll back.
        Mouse(640, 600, false);
        Host.Frames(10);
        Mouse(640, 360, true);
        Mouse(640, 360, false);
        // Right after the still tap the rows are still past 700, so the tap stopped the glide
        // rather than snapping them inside.
        Assert.True(content.localPosition.y > 700, "y " + content.localPosition.y);
        Host.Frames(20);
        Assert.Equal(700f, content.localPosition.y, 2);
    }

    [Fact]
    public void IceScrollPanel_AutoScrollWrapsRowsEitherWay()
    {
        // Runs the same check in both scroll directions.
        foreach (float speed in new[] { -10f, 10f })
        {
            Transform content;
            IceScrollPanel scroll = ScrollScene(out content);
            // A click at the centre does not move the wrap window.
            scroll.mouseEnabled = true;
            Mouse(640, 360, true);
            Mouse(640, 360, false);
            scroll.autoScroll = true;
            scroll.scrollSpeed = speed;
            Host.Frames(120);
            // 1200 px of travel: the 10 rows still stand 100 apart, wrapped around the window.
            var ys = new List<float>();
            foreach (Transform row in content) ys.Add(row.localPosition.y);
            ys.Sort();
            for (int i = 1; i < ys.Count; i++) Assert.Equal(100f, ys[i] - ys[i - 1], 2);
            // After wrapping, the rows stay within ten rows of the window instead of drifting 1200
            // away.
            Assert.InRange(ys[0], -1000f, 0f);
            Assert.InRange(ys[ys.Count - 1], 0f, 1000f);
        }
    }

    [Fact]
    public void IceItemContainer_LaysOutPrefixedItemsByNumber()
    {
        IceItemContainer list = null;
        TestWorld.Scene(() =>
        {
            list = Obj("List").AddComponent<IceItemContainer>();
            // Names in unsorted order, plus one child without the prefix.
            foreach (string name in new[] { "item10", "item2", "other", "item1" }) Obj(name, list.transform);
            list.ItemPrefix = "item";
            // Sorts by the number after the prefix: item1, item2, item10, unlike string order,
            // which would give item1, item10, item2.
            list.sortByName = true;
            list.ItemPositionStyle = IceItemContainer.POSITION_STYLE.HORIZONTAL;
            list.ItemRelativeOffset = new Vector3(0, 5, 0);
        });
        list.transform.Find("other").localPosition = new Vector3(9, 9, 9);
        // Setting ItemSize relays the items at once; horizontally each index moves 50 towards -x
        // and adds the relative offset (0, 5, 0).
        list.ItemSize = new Vector2(50, 20);
        Near(new Vector3(0, 0, 0), list.transform.Find("item1").localPosition);
        Near(new Vector3(-50, 5, 0), list.transform.Find("item2").localPosition);
        Near(new Vector3(-100, 10, 0), list.transform.Find("item10").localPosition);
        // The child without the prefix keeps its position.
        Near(new Vector3(9, 9, 9), list.transform.Find("other").localPosition);
        list.transform.Find("item2").gameObject.SetActive(false);
        // Inactive items are left out, and the rest stay in number order.
        Assert.Equal(new[] { "item1", "item10" }, list.ActiveItems.ConvertAll(t => t.name));
        list.ItemPrefix = null;
        list.Reposition();
        // With no prefix, every active child counts, including other.
        Assert.Equal(3, list.ActiveItems.Count);
    }

    [Fact]
    public void FPS_ShowsFpsAndMemoryOnceShown()
    {
        GameObject fps = null;
        TestWorld.Scene(() => { fps = Obj("FPS"); fps.AddComponent<FPS>(); });
        Host.Frames(3);
        // The component hides its own object until it is shown.
        Assert.False(fps.activeSelf);
        Assert.Empty(Host.guiText);
        fps.SetActive(true);
        Host.Frames(20);
        // Steps of 1/30 s give 30.00, followed by the memory in MB.
        Assert.Matches(@"^30\.00 / \d+MB$", Assert.Single(Host.guiText));
        // The 5 paused frames count 0 in the window of 21.
        Time.timeScale = 0;
        Host.Frames(5);
        // Time.timeScale is global, so it is restored before the later frames run.
        Time.timeScale = 1;
        Host.Frames(15);
        // 16 of the 21 frames count at 30 fps: 30 × 16 / 21 = 22.857, shown as 22.86.
        Assert.Matches(@"^22\.86 / \d+MB$", Host.guiText[0]);
    }
}
