/*
 * Tests the TargetRange level on a first run, where the Left-Right menu is shown. StartLevel
 * starts a fresh game, waits a second and adds a NoticeProbe that counts OnNetworkLoadedLevel
 * messages. Tests drive the connection panel and remote debug values with host commands (click,
 * key, type, rpc). Scene objects for the deployment map and small components are built in code
 * with Part, and results are read from GUI texts, the log and component state. Later tests call
 * the ballistics, averaging and intersection helpers directly; the last one runs without starting
 * the game.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The network debug panel, debug toggles, deployment map, joint data and the small
/// components, in the TargetRange level (first run: the Left-Right menu is up).</summary>
public class NetworkPanelDeploymentAndHelperTests
{
    /// <summary>Receives the notice ConnectionGUI sends every object once a server starts or a client connects.</summary>
    class NoticeProbe : MonoBehaviour
    {
        /// <summary>
        /// The tests expect exactly one notice after one server start or one connect.
        /// </summary>
        public int notices;
        void OnNetworkLoadedLevel() { notices++; }
    }

    static NoticeProbe StartLevel()
    {
        // Start without a folder makes a fresh data folder, so the level is always on its first
        // run here.
        Game.Start();
        Game.Wait(1);
        return new GameObject("Probe").AddComponent<NoticeProbe>();
    }

    /// <summary>
    /// Formats a point as "x y" with at most one decimal in invariant culture, e.g. (412.36, 60) →
    /// "412.4 60". This is the form the click, down and move commands take.
    /// </summary>
    static string Point(Vector2 p) => p.x.ToString("0.#", CultureInfo.InvariantCulture) + " " + p.y.ToString("0.#", CultureInfo.InvariantCulture);

    [Fact]
    public void StartServerThenRemoteSlidersAndChecksReachMenuAndPerformanceTester()
    {
        NoticeProbe probe = StartLevel();
        // Before connecting, the panel shows two buttons then the address and port fields, in that
        // order; index 3 is the port field.
        Assert.Equal(new[] { "Connect", "Start Server", "127.0.0.1", "25000" }, EngineHost.guiTexts);
        // Starting a server logs the listening port and sends one notice; the panel then shows
        // only the address line.
        Game.Do("click Start Server");
        Assert.Contains("Network.InitializeServer: listening on port 25000", Game.log);
        Assert.Equal(1, probe.notices);
        Assert.Equal(new[] { "IP Adress: 127.0.0.1:25000" }, EngineHost.guiTexts);

        CenteredLookController parallax = Game.Any<LeftRightMenu>().transform.Find("CameraPivot").GetComponent<CenteredLookController>();
        // The three slider values land, in order, in the parallax controller's maximum angle,
        // sensitivity exponent and smoothness. The network manager also keeps slider 1's value.
        Game.Do("rpc Slider1 4", "rpc Slider2 2", "rpc Slider3 7");
        Assert.Equal((4f, 2f, 7f), (parallax.maximumAngle, parallax.sensitivityExponent, parallax.angleSmoothness));
        Assert.Equal(4f, Singletons.networkManager.slider1Value);

        // The level's tester: check 1 is the near target, check 7 the fog.
        Game.Do("rpc Check1 false", "rpc Check7 false");
        // Check 7 off turns fog off, and the fog state shows among the on-screen lines.
        Assert.Equal((false, false), (GameObject.Find("Target Near") != null, RenderSettings.fog));
        Assert.Contains("fog: off", Program.OnScreen());
        // A tester that wakes while connected takes the checks first, then every change.
        Game.Do("rpc Check1 true");
        // The tester is kept inactive until toggleAbles is set, so its wake-up already sees both
        // objects. It then applies the checks already sent: a follows Check1 (true), and b, whose
        // check has not been sent yet, stays off.
        GameObject a = new GameObject("A"), b = new GameObject("B"), tester = new GameObject("Tester");
        tester.SetActive(false);
        tester.AddComponent<PerformanceTester>().toggleAbles = new[] { a, b };
        tester.SetActive(true);
        Assert.Equal((true, false), (a.activeSelf, b.activeSelf));
        // After waking, each further check applies at once: a off, b on, fog back on.
        Game.Do("rpc Check1 false", "rpc Check2 true", "rpc Check7 true");
        Assert.Equal((false, true, true), (a.activeSelf, b.activeSelf, RenderSettings.fog));

        // The chosen hand destroys the menu, which lets go of the sliders.
        Game.Do("click Right-handed", "wait 3");
        // Casting to MonoBehaviour and testing it as a bool is false for a destroyed object. So
        // any handler left behind by the destroyed menu fails here.
        Assert.All(Singletons.networkManager.onSlider1Changed.GetInvocationList(), d => Assert.True((MonoBehaviour)d.Target));
        Game.NoErrors();
    }

    [Fact]
    public void PortFieldThatDoesNotParseKeepsTheOldPortAndConnectUsesIt()
    {
        NoticeProbe probe = StartLevel();
        // Backspace drops the last digit, 25000 → 2500, which parses and becomes the port.
        Game.Do("click 25000", "key Backspace");
        Assert.Equal(2500, Singletons.networkManager.remotePort);
        // "2500x" does not parse, so the port stays 2500; one frame later the field shows "2500"
        // again.
        Game.Do("type x");
        Assert.Equal(2500, Singletons.networkManager.remotePort);
        Game.Wait(0.1f);
        Assert.Equal("2500", EngineHost.guiTexts[3]);
        // Connect uses the kept port, and as with the server, one notice and the address line
        // follow.
        Game.Do("click Connect");
        Assert.Contains("Network.Connect: connected to 127.0.0.1:2500", Game.log);
        Assert.Equal(1, probe.notices);
        Assert.Equal(new[] { "IP Adress: 127.0.0.1:2500" }, EngineHost.guiTexts);
        Game.NoErrors();
    }

    [Fact]
    public void TogglerButtonsToggleTheirObjectsAndFogRingsTheFog()
    {
        StartLevel();
        GameObject[] objects = { new GameObject("FogRings"), new GameObject("Trees"), new GameObject("Rocks"), new GameObject("Birds") };
        // The Toggler makes one GUIText child per object, labelled "+", a tab and the object's
        // name while the object is on.
        Toggler toggler = new GameObject("Toggler").AddComponent<Toggler>();
        toggler.objectsToToggle = objects;
        Game.Wait(0.1f);
        List<GUIText> buttons = toggler.transform.Cast<Transform>().Select(t => t.guiText).ToList();
        Assert.Equal(new[] { "+\tFogRings", "+\tTrees", "+\tRocks", "+\tBirds" }, buttons.Select(g => g.text));
        // Buttons go two per row at x 0.05 and 0.6, rows at y 0.1 then 0.18, in object order.
        Vector3[] layout = { new Vector3(0.05f, 0.1f, 0), new Vector3(0.6f, 0.1f, 0), new Vector3(0.05f, 0.18f, 0), new Vector3(0.6f, 0.18f, 0) };
        Assert.All(buttons, g => Assert.True(Vector3.Distance(g.transform.position, layout[buttons.IndexOf(g)]) < 1e-5f));

        // A click hides the object and flips its label to "-". Fog is on exactly while FogRings is
        // hidden: hiding Birds leaves it on, showing FogRings again turns it off.
        Game.Do("click " + Point(buttons[0].GetScreenRect().center));
        Assert.Equal((false, "-\tFogRings", true), (objects[0].activeSelf, buttons[0].text, RenderSettings.fog));
        Game.Do("click " + Point(buttons[3].GetScreenRect().center));
        Assert.Equal((false, "-\tBirds", true), (objects[3].activeSelf, buttons[3].text, RenderSettings.fog));
        Game.Do("click " + Point(buttons[0].GetScreenRect().center));
        Assert.Equal((true, "+\tFogRings", false), (objects[0].activeSelf, buttons[0].text, RenderSettings.fog));
        Game.NoErrors();
    }

    /// <summary>
    /// Makes a named object under parent at a local position and layer. With boxSize &gt; 0 it also
    /// gets a renderer and a flat box collider boxSize wide and deep, 0.1 high.
    /// </summary>
    static GameObject Part(string name, Transform parent, Vector3 localPosition, int layer = 0, float boxSize = 0)
    {
        var go = new GameObject(name) { layer = layer };
        go.transform.parent = parent;
        go.transform.localPosition = localPosition;
        if (boxSize > 0)
        {
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>().size = new Vector3(boxSize, 0.1f, boxSize);
        }
        return go;
    }

    /// <summary>The map's level objects: the overview camera looks down at the map (layer 13) between it and
    /// three player positions; IconBoard holds the icons Self and Scout (layer 14). Only Self is ever
    /// deployed (the level has only that archer).</summary>
    [Fact]
    public void DeploymentMapDragsSwapsTrashesAndDeploysSelf()
    {
        StartLevel();
        // The overview camera back in its slider (the shown menu holds it, as it holds the main camera), high over the range.
        Transform slider = GameObject.Find("CameraSlider").transform;
        // The main camera goes back under the slider at zero offset. A 90° turn about x points it
        // straight down from (0, 60, 20), above the map at height 50 and the positions at 1.5.
        Camera.main.transform.parent = slider;
        Camera.main.transform.localPosition = Vector3.zero;
        Camera.main.transform.localRotation = Quaternion.identity;
        slider.position = new Vector3(0, 60, 20);
        slider.rotation = Quaternion.Euler(90, 0, 0);
        // Scout's and Empty's positions are made here, each with an ArcherViewPoint/Camera child
        // and a PlayerPositionScript; Self's comes from the level.
        var positions = new Dictionary<string, Vector3> { ["Self"] = new Vector3(0, 1.5f, 0), ["Scout"] = new Vector3(40, 1.5f, 20), ["Empty"] = new Vector3(-40, 1.5f, 30) };
        foreach (string name in new[] { "Scout", "Empty" })
        {
            GameObject position = Part("ArcherPosition_" + name, null, positions[name]);
            Part("Camera", Part("ArcherViewPoint", position.transform, Vector3.zero).transform, Vector3.zero);
            position.AddComponent<PlayerPositionScript>();
        }
        GameObject map = Part("DeploymentMap", null, new Vector3(0, 50, 20), 13, 20);
        // The map starts fully transparent; the fade-in must raise alpha to 1.
        map.renderer.material.color = new Color(1, 1, 1, 0);
        Transform board = Part("IconBoard", map.transform, new Vector3(0, 0.3f, -4)).transform;
        GameObject self = Part("Self", board, new Vector3(-1, 0, 0), 14, 0.8f), scout = Part("Scout", board, new Vector3(1, 0, 0), 14, 0.8f);
        Vector3 selfHome = self.transform.position, scoutHome = scout.transform.position;
        foreach (string sound in new[] { "SlideSound", "DropEquipSound", "DropSound" })
            Part(sound, map.transform, Vector3.zero).AddComponent<SoundSource>();
        DeploymentMap deploymentMap = map.AddComponent<DeploymentMap>();
        // Adding DeploymentMap leaves the map inactive until FadeInOverviewMap is called.
        Assert.False(map.activeSelf);

        Camera overview = GameObject.Find("OverviewCamera").camera;
        Vector2 ScreenPoint(Vector3 world) => overview.WorldToScreenPoint(world);
        // A marker lies on the line from the camera to its position, so both show at the same screen point.
        List<Transform> markers = map.transform.Cast<Transform>().Where(t => t.name.StartsWith("Marker")).ToList();
        Vector3 Marker(string name) => markers.OrderBy(m => (ScreenPoint(m.position) - ScreenPoint(positions[name])).sqrMagnitude).First().position;
        // An icon counts as on a marker when it sits 0.3 above the marker, within 0.01.
        void OnMarker(GameObject icon, string name) => Assert.True(Vector3.Distance(icon.transform.position, Marker(name) + Vector3.up * 0.3f) < 0.01f, icon.name + " on " + name);
        void At(GameObject icon, Vector3 home) => Assert.True(Vector3.Distance(icon.transform.position, home) < 0.01f, icon.name + " at home");
        void Drag(GameObject icon, Vector2 to) => Game.Do("down " + Point(ScreenPoint(icon.transform.position)), "move " + Point(to), "up");
        Assert.Equal(3, markers.Count);

        deploymentMap.FadeInOverviewMap();
        Game.Wait(1.5f);
        Assert.Equal(1f, map.renderer.material.color.a, 3);
        Assert.True(board.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 0.3f, -4), board.localPosition);
        OnMarker(self, "Self");
        OnMarker(scout, "Scout");
        // guiButtonAlpha reads 0.2 after the fade-in and whenever Self is back on the board, and
        // 0.5 after each drag that leaves Self on the map.
        Assert.Equal(0.2f, deploymentMap.guiButtonAlpha, 3);

        Drag(scout, ScreenPoint(Marker("Self")));   // onto an occupied marker: swap
        OnMarker(scout, "Self");
        OnMarker(self, "Scout");
        Assert.Equal(0.5f, deploymentMap.guiButtonAlpha, 3);
        Drag(self, new Vector2(1000, 60));    // low on the screen, no marker near: back to the board
        At(self, selfHome);
        Assert.Equal(0.2f, deploymentMap.guiButtonAlpha, 3);
        // The exit is ignored while Self is on the board: map and icon board stay active.
        Game.Do("click 1177 648", "wait 1.5");   // the exit button does nothing while Self is off the map
        Assert.True(map.activeSelf && board.gameObject.activeSelf);
        Drag(self, new Vector2(400, 600));    // high, no marker near: back where it was picked up
        At(self, selfHome);
        Drag(self, ScreenPoint(Marker("Self")));   // onto Scout's marker: Scout goes back to the board
        OnMarker(self, "Self");
        At(scout, scoutHome);
        Assert.Equal(0.5f, deploymentMap.guiButtonAlpha, 3);

        PlayerPositionScript selfPosition = GameObject.Find("ArcherPosition_Self").GetComponent<PlayerPositionScript>();
        ComputerArcher levelArcher = selfPosition.archer;
        Transform viewPoint = selfPosition.transform.Find("ArcherViewPoint");
        float overviewDistance = Vector3.Distance(slider.position, viewPoint.position);
        // With Self on the map the exit hides the map and deploys only Self. A new archer replaces
        // the level's, parented inactive under the position.
        Game.Do("click 1177 648", "wait 1.5");
        Assert.False(map.activeSelf);
        Assert.True(deploymentMap.HasDeployedArchers());
        Assert.Equal(new[] { "Self" }, deploymentMap.GetPlayerPositionScripts().Keys);
        Assert.NotSame(levelArcher, selfPosition.archer);
        Assert.Equal((selfPosition.transform, false), (selfPosition.archer.transform.parent, selfPosition.archer.gameObject.activeSelf));
        // The archer stands 1.4 below the position point: (0, 1.5, 0) → (0, 0.1, 0).
        Assert.True(Vector3.Distance(positions["Self"] - Vector3.up * 1.4f, selfPosition.archer.transform.position) < 1e-4f);
        // The zoom into Self has begun (its end starts a round, which this first-run level is not ready for).
        Assert.Same(selfPosition, Singletons.overviewCameraScript.playerPositionScript);
        // The slider must already be at least 1 unit closer to Self's view point than before the
        // exit.
        Assert.True(Vector3.Distance(slider.position, viewPoint.position) < overviewDistance - 1);
        Game.NoErrors();
    }

    [Fact]
    public void JointDataRestoresAJointsSettingsOnAnotherObject()
    {
        StartLevel();
        GameObject body = new GameObject("Body"), from = new GameObject("From"), to = new GameObject("To");
        body.AddComponent<Rigidbody>();

        HingeJoint hinge = from.AddComponent<HingeJoint>();
        hinge.connectedBody = body.rigidbody;
        hinge.axis = Vector3.up;
        hinge.anchor = new Vector3(0, 1, 0);
        hinge.useLimits = true;
        hinge.limits = new JointLimits { min = -30, max = 45 };
        hinge.useSpring = true;
        hinge.spring = new JointSpring { spring = 10, damper = 2 };
        // Save copies the settings, so changing the live hinge afterwards must not change what
        // Restore builds.
        var hingeData = new HingeJointData();
        hingeData.Save(hinge);
        hinge.limits = new JointLimits();   // later changes to the live joint leave the saved data alone
        // Each Restore adds a new joint of the saved kind on the target object, so three restores
        // leave three joints there.
        var newHinge = (HingeJoint)hingeData.Restore(to);
        Assert.Equal((body.rigidbody, Vector3.up, new Vector3(0, 1, 0), true, 45f, true, 10f),
                     (newHinge.connectedBody, newHinge.axis, newHinge.anchor, newHinge.useLimits, newHinge.limits.max, newHinge.useSpring, newHinge.spring.spring));

        FixedJoint fixedJoint = from.AddComponent<FixedJoint>();
        fixedJoint.connectedBody = body.rigidbody;
        fixedJoint.anchor = Vector3.one;
        var fixedData = new FixedJointData();
        fixedData.Save(fixedJoint);
        Joint newFixed = fixedData.Restore(to);
        Assert.Equal((true, body.rigidbody, Vector3.one), (newFixed is FixedJoint, newFixed.connectedBody, newFixed.anchor));

        ConfigurableJoint configurable = from.AddComponent<ConfigurableJoint>();
        configurable.connectedBody = body.rigidbody;
        configurable.secondaryAxis = Vector3.forward;
        configurable.xMotion = ConfigurableJointMotion.Locked;
        configurable.angularYMotion = ConfigurableJointMotion.Limited;
        configurable.angularYLimit = new SoftJointLimit { limit = 20 };
        configurable.angularYZDrive = new JointDrive { mode = JointDriveMode.Position, positionSpring = 5 };
        var configurableData = new ConfigurableJointData();
        configurableData.Save(configurable);
        var newConfigurable = (ConfigurableJoint)configurableData.Restore(to);
        Assert.Equal((body.rigidbody, Vector3.forward, ConfigurableJointMotion.Locked, ConfigurableJointMotion.Limited, 20f, 5f),
                     (newConfigurable.connectedBody, newConfigurable.secondaryAxis, newConfigurable.xMotion, newConfigurable.angularYMotion,
                      newConfigurable.angularYLimit.limit, newConfigurable.angularYZDrive.positionSpring));
        Assert.Equal(3, to.GetComponents<Joint>().Length);
        Game.NoErrors();
    }

    [Fact]
    public void SmallComponentsAndHelpers()
    {
        StartLevel();
        Transform camera = Camera.main.transform;

        GameObject spark = new GameObject("Spark");
        // With a 0.5 s lifetime the object is still there at 0.4 s and gone by 0.6 s.
        spark.AddComponent<AutoDestroy>().time = 0.5f;
        GameObject billboard = new GameObject("Billboard");
        billboard.AddComponent<Billboard>();
        GameObject water = new GameObject("Water");
        water.AddComponent<MeshRenderer>();
        TextureScroll scroll = water.AddComponent<TextureScroll>();
        scroll.direction = new Vector2(1, -2);
        var sounds = new List<SoundSource>();
        foreach (float distance in new[] { 10f, 100f })
        {
            // Two scenery sounds 10 and 100 ahead of the camera: after 0.4 s the near one is
            // enabled with maxDistance 32, the far one disabled.
            GameObject go = Part("Birds", null, camera.position + Vector3.forward * distance);
            sounds.Add(go.AddComponent<SoundSource>());
            go.AddComponent<ScenerySound>();
        }
        AudioClip clip = Resources.Load("Audio/Bullseye") as AudioClip;
        // The one-shot plays at the given position and volume; its source is destroyed once the
        // clip has played.
        AudioSource oneShot = AudioUtilities.PlayAudioClip(clip, new Vector3(1, 2, 3), 0.7f);
        Assert.Equal((new Vector3(1, 2, 3), 0.7f, true), (oneShot.transform.position, oneShot.volume, oneShot.isPlaying));

        Game.Wait(0.4f);
        Assert.True(spark.activeSelf);
        Assert.True(Vector3.Distance(billboard.transform.forward, -camera.forward) < 1e-4f);
        // The expected offset is rate 0.1 × 0.4 s × (1, -2) = (0.04, -0.08).
        Assert.True(Vector2.Distance(water.renderer.material.GetTextureOffset("_MainTex"), 0.1f * 0.4f * new Vector2(1, -2)) < 1e-3f);
        Assert.Equal((true, false, 32f), (sounds[0].enabled, sounds[1].enabled, sounds[0].maxDistance));
        Game.Wait(0.2f + clip.length);
        Assert.False(spark.activeSelf);
        Assert.True(oneShot == null);

        // AlliedArcherBow: bent by the hand's distance and the string to the hand while drawing, straight after.
        GameObject archer = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Archers/Self"));
        Transform bowTransform = archer.transform.Find("Bow");
        AlliedArcherBow bow = bowTransform.GetComponent<AlliedArcherBow>();
        BowEndData ends = bowTransform.GetComponent<BowEndData>();
        // The hand is 2 units along the bow's -right. While drawing, the test expects a bend of
        // 0.4 and the string's middle point on the hand.
        GameObject hand = Part("Hand", null, bowTransform.position - bowTransform.right * 2);
        bow.SetArrowHandTransform(hand.transform);
        bow.Draw();
        Game.Wait(0.1f);
        AnimationState bend = bowTransform.Find("Bow").animation["Take 001"];
        LineRenderer bowString = bowTransform.GetComponent<LineRenderer>();
        Assert.Equal(0.4f, bend.normalizedTime, 3);
        Assert.Equal(hand.transform.position, bowString.GetPosition(1));
        // After the shot the bend returns to 0, the middle point sits halfway between the two
        // string attachments, and point 2 is on the right attachment.
        bow.Shoot();
        Game.Wait(0.1f);
        Assert.Equal(0f, bend.normalizedTime);
        Assert.Equal(0.5f * (ends.stringLeftAttach.position + ends.stringRightAttach.position), bowString.GetPosition(1));
        Assert.Equal(ends.stringRightAttach.position, bowString.GetPosition(2));

        // The shown menu's light turns three times as far as its view pivot strays from 180 degrees, the other way.
        Transform menu = Game.Any<LeftRightMenu>().transform;
        // Holding the middle button while moving 500 px right turns the pivot past 181°. The light
        // must then be at 180 - 3 × (180 - pivot), e.g. pivot 190 → light 210.
        EngineHost.SetMouseButton(2, true);   // the editor's parallax: a middle-button drag
        Game.Do("move 640 360", "move 1140 360", "wait 2");
        EngineHost.SetMouseButton(2, false);
        float pivot = menu.Find("CameraPivot").localEulerAngles.y, light = menu.Find("MenuLight").localEulerAngles.y;
        Assert.True(pivot > 181, "pivot " + pivot);
        Assert.Equal(0f, Mathf.DeltaAngle(light, 180 - 3 * (180 - pivot)), 1);

        // With capacity 2 only the last two vectors count: (3 + 5) / 2 = 4.
        var averager = new VectorAverager(2);
        foreach (float x in new[] { 1f, 3f, 5f }) averager.AddVector(new Vector3(x, 0, 0));
        Assert.Equal(new Vector3(4, 0, 0), averager.GetAverage());

        // A target moving across is led: an arrow shot that way (gravity 12.26) meets it where it will be.
        Vector3 shooter = Vector3.zero, target = new Vector3(0, 0, 40), velocity = new Vector3(5, 0, 0);
        float speed = 60;
        // The target's earlier position, 0.1 s back, gives its velocity (5, 0, 0), so the aim
        // leans toward +x.
        Vector3 aim = Ballistics.ComputeDirectionForMovingTarget(shooter, target, target - velocity * 0.1f, speed, 0.1f);
        Assert.True(aim.x > 0);
        // Flight time is 40 m over the aim's forward speed. The arrow's drop under 12.2625 must
        // land within 0.05 of where the target has moved by then.
        float flight = 40 / (speed * aim.z);
        Vector3 arrowThere = shooter + aim * speed * flight + 0.5f * 12.262501f * flight * flight * Vector3.down;
        Assert.True(Vector3.Distance(arrowThere, target + velocity * flight) < 0.05f);

        // The overview camera's ray through the tap point hits a player position's sphere; the bow's
        // string line crosses the plane through the bow middle.
        var ray = new Line(new Vector3(0, 10, -10), new Vector3(0, -1, 1).normalized);
        Assert.True(ray.Intersect(new Sphere(Vector3.zero, 1)));
        Assert.False(ray.Intersect(new Sphere(new Vector3(5, 0, 0), 1)));
        var stringLine = new Line(new Vector3(0, 0, -1), Vector3.forward);
        // A line from z -1 along forward meets the plane z = 0.25 once, at (0, 0, 0.25).
        Assert.True(stringLine.Intersect(new Plane(new Vector3(0, 3, 0.25f), Vector3.forward)) && stringLine.numIntersections == 1);
        Assert.Equal(new Vector3(0, 0, 0.25f), stringLine.intersections[0]);
        // A line parallel to the cone's axis, 0.5 off it, hits the cone. A line along x at z -5,
        // behind the apex, misses.
        Assert.True(new Line(new Vector3(0.5f, 0, 0), Vector3.forward).Intersect(new Cone(new Vector3(0, 0, -1), Vector3.forward, 0.5f)));
        Assert.False(new Line(new Vector3(0, 0, -5), Vector3.right).Intersect(new Cone(new Vector3(0, 0, -1), Vector3.forward, 0.5f)));
        Game.NoErrors();
    }

    [Fact]
    public void BothAxesLookKeepsAViewRaisedAtResetWithinAnAbsolutePitchLimit()
    {
        // This test only starts the game; it needs no probe.
        Game.Start();
        var look = new GameObject("Look").AddComponent<MouseLookiPhone>();
        look.transform.localRotation = Quaternion.Euler(-10, 30, 0);
        look.yLimitIsAbsolute = true;
        // A -10° pitch reads as 350°. After Reset and one CustomUpdate the view keeps both that
        // pitch and the 30° yaw.
        look.Reset();
        look.CustomUpdate();
        Assert.True(Vector3.Distance(new Vector3(350, 30, 0), look.transform.localEulerAngles) < 0.01f);
    }

    /// <summary>
    /// Runs without starting the game: only the static ballistics helpers are used.
    /// </summary>
    [Fact]
    public void WindCompensationTurnsTheAimAgainstTheWind()
    {
        Vector3 shooter = Vector3.zero;
        foreach (Vector3 target in new[] { new Vector3(0, 0, 50), new Vector3(0, 30, 50) })
            foreach (float wind in new[] { 3f, -3f })
            {
                Vector3 still = Ballistics.ComputeDirectionForStaticTarget(shooter, target, 60);
                Vector3 aim = Ballistics.ComputeDirectionForMovingTargetWithWind(shooter, target, target, 60, 0.1f, new Vector3(wind, 0, 0));
                Assert.True(Mathf.Sign(aim.x) == -Mathf.Sign(wind), "wind " + wind + " target " + target + ": aim " + aim);
                Assert.Equal(still.y, aim.y, 4);
                // Turned by the drift seen from above: the wind times the flight time, across 50 m.
                float drift = Mathf.Abs(wind) * 50 / (60 * MiscUtilities.GetHorizontalComponent(still).magnitude);
                Assert.Equal((float)(System.Math.Atan2(drift, 50) * 180 / System.Math.PI), Vector3.Angle(MiscUtilities.GetHorizontalComponent(aim), Vector3.forward), 2);
            }
        // Out of reach: no direction, as for a static target.
        Assert.Equal(Vector3.zero, Ballistics.ComputeDirectionForMovingTargetWithWind(shooter, new Vector3(0, 0, 500), new Vector3(0, 0, 500), 60, 0.1f, Vector3.right));
    }
}
