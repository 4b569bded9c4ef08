// The host's part: builds the scene that the engine would load (engine scenes are not written) on the
// engine stand-in of stubs/, runs frames and passes on taps, touches and tilts. Missing art is a blank
// placeholder. The tests build their scenes here too.
using System;
using System.Reflection;
using System.Text;
using Topple;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Build makes every object in code and keeps handles on the ones that Show reads, and the other
/// methods drive whatever scene PlayerLoop last reset, so Build must come first.
/// </summary>
public class Scene {
	// The panels of the canvas and what each holds, named after the fields that hold them.
	static readonly (string panel, string[] items)[] layout = {
		("startGamePanel", new[] { "highScoreLabel", "goldLabel", "playBtn", "settingsBtn" }),
		("levelSelectPanel", new[] { "highScoreLabelE", "highScoreLabelM", "highScoreLabelH", "goldLabelLevelSelect", "easyBtn", "mediumBtn", "hardBtn" }),
		("inGamePanel", new[] { "scoreLabel", "nukeCountLabel", "energyBar", "nukeBtn", "stabilizeBtn", "pauseGameBtn", "tutorialTouchPanel", "tutorialAccPanel", "tutorialBoostPanel" }),
		("endGamePanel", new[] { "endScoreLabel", "endHighScoreLabel", "newRecordLabel", "reviveButton", "restartBtn" }),
		("settingsPanel", new[] { "soundToggleBtn", "musicToggleBtn", "controlBtn", "saveBtn", "exitGameBtn", "buyBtn", "PPBtn", "TCBtn", "versionLabel" }),
	};

	/// <summary>
	/// Build fills these in, and Show reads canvas, tower and cannonContainer, so they must be set
	/// before Show is called.
	/// </summary>
	public GameObject script, canvas, tower, background;
	public Transform cannonContainer, dropContainer;
	public MainController mc;
	public SpawnControl sc;

	public static Scene Build() {
		// Reset clears the object and behaviour lists, time, input and the ad and store flags.
		// Objects from an earlier Build therefore stop running, and each scene starts at time 0.
		PlayerLoop.Reset();
		var s = new Scene();
		s.script = new GameObject("Script");
		// These components share the Script object, and RunFrame sends Start, Update and the other
		// messages in the order the behaviours were added. MainController, added last here, gets
		// each message after the managers on Script.
		s.script.AddComponent<Topple.Environment>();
		var pm = s.script.AddComponent<ParticleManager>();
		var sm = s.script.AddComponent<SoundManager>();
		var bm = s.script.AddComponent<BackgroundManager>();
		s.sc = s.script.AddComponent<SpawnControl>();
		s.script.AddComponent<AdManager>();
		s.script.AddComponent<IAPManager>();
		s.mc = s.script.AddComponent<MainController>();

		// Camera.main looks for this tag, and Touch reads its pixelWidth, so Touch would throw
		// without this camera.
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
		new GameObject("EventSystem", typeof(EventSystem));

		s.canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
		s.mc.canvas = s.canvas.GetComponent<Canvas>();
		// Each panel is a child of the canvas and starts inactive, with its items below it. Tap
		// and Describe pass over anything under an inactive panel until that panel is set active.
		foreach (var (panel, items) in layout) {
			GameObject panelObject = Wire(s.mc, panel, s.canvas.transform);
			panelObject.SetActive(false);
			foreach (string item in items) Wire(s.mc, item, panelObject.transform);
		}
		// The tutorial panels are hidden on their own as well, so they stay hidden when
		// inGamePanel is turned on.
		s.mc.tutorialTouchPanel.gameObject.SetActive(false);
		s.mc.tutorialAccPanel.gameObject.SetActive(false);
		s.mc.tutorialBoostPanel.gameObject.SetActive(false);
		s.mc.newRecordLabel.text = "New record!";
		// This label hangs on the canvas itself, outside every panel, so only its own active flag
		// decides whether it shows.
		Wire(s.mc, "messageLabel", s.canvas.transform).SetActive(false);
		s.sc.spawnPercentageUI = Make("spawnPercentageUI", s.mc.inGamePanel.transform, typeof(RectTransform));
		// The six children have only a RectTransform, so Describe prints nothing for them.
		for (int i = 0; i < 6; i++) Make("type " + i, s.sc.spawnPercentageUI.transform, typeof(RectTransform));

		// The tower: the pivot, then the blocks, held in a line by the joint.
		s.tower = s.mc.tower = new GameObject("tower");
		s.tower.AddComponent<TowerJoint>();
		for (int i = 0; i <= 5; i++) {
			// Child order matters because TowerJoint takes child 0 as the pivot and places child i
			// at distance i; for example, block 3 starts at height 3. These bodies get no gravity.
			GameObject block = Body(i == 0 ? "pivot" : "block " + i, s.tower.transform, "Tower", false);
			block.transform.localPosition = new Vector3(0, i, 0);
		}
		foreach (int side in new[] { -14, 14 }) {
			GameObject wall = Body("wall", null, "Box", false);
			wall.transform.localPosition = new Vector3(side, 0, 0);
			wall.transform.localScale = new Vector3(1, 40, 1);
		}
		// The floor spans y from -2 to -1, so it does not overlap the pivot, which spans -0.5 to
		// 0.5: the y gap of 1.5 is not less than the sum of the half sizes, which is 1.
		GameObject floor = Body("floor", null, "Box", false);
		floor.transform.localPosition = new Vector3(0, -1.5f, 0);
		floor.transform.localScale = new Vector3(40, 1, 1);

		// The templates, kept inactive where the scripts look for them.
		s.cannonContainer = s.sc.cannonContainer = new GameObject("cannonContainer").transform;
		s.sc.cannonBall = Body("cannonBall", s.cannonContainer, "Cannon", false);
		s.sc.cannonBall.AddComponent<CollisionDetection>().tower = s.tower;
		s.sc.cannonBall.AddComponent<CannonBehaviour>().trailDelay = 0.1f;
		s.dropContainer = s.sc.dropContainer = new GameObject("dropContainer").transform;
		s.sc.nukeDrop = Body("nukeDrop", s.dropContainer, "Nuke Drop", true);
		s.sc.energyDrop = Body("energyDrop", s.dropContainer, "Energy Drop", true);
		// Inactive templates are skipped by PhysicsStep and get no messages, and a copy made with
		// Instantiate keeps the inactive flag.
		foreach (GameObject template in new[] { s.sc.cannonBall, s.sc.nukeDrop, s.sc.energyDrop }) template.SetActive(false);
		s.sc.nukeDrop.AddComponent<CollisionDetection>().tower = s.tower;
		s.sc.energyDrop.AddComponent<CollisionDetection>().tower = s.tower;

		pm.particleSystems = new GameObject("particleSystems").transform;
		pm.destroyParticle = Particle("destroyParticle", pm.particleSystems, 2f);
		pm.explodeParticle = Particle("explodeParticle", pm.particleSystems, 1f);
		pm.spawnParticle = Particle("spawnParticle", pm.particleSystems, 1f);
		pm.trailParticle = Particle("trailParticle", pm.particleSystems, 0.5f);

		// One object is held in three places, so Scene, MainController and BackgroundManager all
		// see the same background.
		s.background = s.mc.background = bm.backgroundParent = new GameObject("background");
		bm.lightFilter = new GameObject("lightFilter", typeof(MeshFilter), typeof(Renderer), typeof(TriangleMesh));
		bm.lightFilter.SetActive(false);

		// Blank placeholders for the sounds and the music.
		foreach (FieldInfo field in typeof(SoundManager).GetFields())
			if (field.FieldType == typeof(AudioClip)) field.SetValue(sm, new AudioClip(field.Name, 1f));
		sm.bgmACs = new[] { new AudioClip("track 1", 60f), new AudioClip("track 2", 60f), new AudioClip("track 3", 60f) };
		return s;
	}

	/// <summary>
	/// The new object starts at the root, and a null parent leaves it there, as with the walls and
	/// floor.
	/// </summary>
	static GameObject Make(string name, Transform parent, params Type[] components) {
		var o = new GameObject(name, components);
		o.transform.parent = parent;
		return o;
	}

	// Makes the UI object that the field of MainController holds: a button has a child Text.
	static GameObject Wire(MainController mc, string fieldName, Transform parent) {
		// GetField finds public fields only. A name with no such field leaves field null, and the
		// next line then throws.
		FieldInfo field = typeof(MainController).GetField(fieldName);
		GameObject o = Make(fieldName, parent, typeof(RectTransform), field.FieldType);
		// The child Text gives the button a caption, which Describe reads.
		if (field.FieldType == typeof(Button)) Make("Text", o.transform, typeof(RectTransform), typeof(Text));
		// This stores the first Behaviour on the object. RectTransform is not a Behaviour, so this
		// is the component of the field's type, for example the Text for a Text field.
		field.SetValue(mc, o.GetComponent<Behaviour>());
		return o;
	}

	static GameObject Body(string name, Transform parent, string tag, bool falls) {
		GameObject o = Make(name, parent, typeof(Rigidbody), typeof(Collider), typeof(Renderer));
		o.tag = tag;
		// Without gravity, a body moves only by the velocity the game gives it.
		o.GetComponent<Rigidbody>().useGravity = falls;
		return o;
	}

	static ParticleSystem Particle(string name, Transform parent, float lifetime) {
		GameObject o = Make(name, parent, typeof(ParticleSystem), typeof(Renderer));
		o.SetActive(false);
		// MainModule is a struct, but it holds the system itself, so setting startLifetime on this
		// copy still changes the system.
		ParticleSystem.MainModule main = o.GetComponent<ParticleSystem>().main;
		main.startLifetime = lifetime;
		return o.GetComponent<ParticleSystem>();
	}

	public void Frame() {
		PlayerLoop.RunFrame();
		for (int i = 0; i < Input.touches.Count; i++) {
			Touch touch = Input.touches[i];
			// After the scripts have run, an Ended touch is dropped and a Began one becomes
			// Stationary, so each of those phases is seen for exactly one frame. For example,
			// Touch("left") followed by Frame gives one Began frame, and later frames see
			// Stationary until Touch("off"). The i-- keeps the index on the entry that moved into
			// the removed slot.
			if (touch.phase == TouchPhase.Ended) Input.touches.RemoveAt(i--);
			else if (touch.phase == TouchPhase.Began) Input.touches[i] = new Touch { phase = TouchPhase.Stationary, position = touch.position };
		}
	}

	public void Wait(float seconds) {
		// Wait counts frames, not game time. For example, 1.5 s gives 75 frames, 0.03 s gives 2,
		// and 0.01 s gives 0 because Math.Round takes 0.5 to the even 0. While Time.timeScale is
		// 0, the frames run but no time passes.
		for (int i = (int)Math.Round(seconds / PlayerLoop.frameTime); i > 0; i--) Frame();
	}

	// Taps a button by the name of its field, only when it can be seen.
	public bool Tap(string name) {
		// Find returns the first object with this name whose whole parent chain is active, so a
		// button on a hidden panel counts as missing.
		Button button = GameObject.Find(name)?.GetComponent<Button>();
		if (button is null) return false;
		// One Frame follows the click, so its effects have run before the next command.
		button.onClick.Invoke();
		Frame();
		return true;
	}

	public void Touch(string side) {
		Input.touches.Clear();
		// Each call replaces any earlier touch, so there is at most one finger, and a side other
		// than left or right lifts it with an Ended touch. Left lands at x 480 of the 1920-pixel
		// camera and right at 1440, and scripts see the touch at the next Frame.
		float x = side == "left" ? 0.25f : 0.75f;
		if (side == "left" || side == "right")
			Input.touches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(x * Camera.main.pixelWidth, 500) });
		else
			Input.touches.Add(new Touch { phase = TouchPhase.Ended });
	}

	/// <summary>
	/// Only x is set; y and z go back to 0, and the value holds until the next Tilt or Build.
	/// </summary>
	public void Tilt(float x) => Input.acceleration = new Vector3(x, 0, 0);

	// What can be seen: the texts and buttons of the canvas, the energy bar, the tower, the balls.
	public string Show() {
		var seen = new StringBuilder();
		Describe(canvas.transform, seen);
		// The pivot's z angle is wrapped to the range 0 to 360, so a lean of -5 degrees shows as
		// 355.0.
		if (tower.activeInHierarchy) seen.AppendLine("tower: " + tower.transform.GetChild(0).localEulerAngles.z.ToString("0.0") + " degrees");
		else seen.AppendLine("tower: down");
		// The inactive cannonBall template is also a child of cannonContainer, so it is taken off
		// the count.
		seen.AppendLine("balls: " + (cannonContainer.childCount - 1));
		if (GoogleMobileAds.Api.BannerView.onScreen != null) seen.AppendLine("banner ad");
		return seen.ToString();
	}

	static void Describe(Transform t, StringBuilder seen) {
		// Describe stops at an inactive object, so nothing below it is printed.
		if (!t.gameObject.activeSelf) return;
		// A button is printed with its caption and its children are not visited, so its Text is
		// not printed twice.
		if (t.GetComponent<Button>() is not null) {
			string caption = t.GetComponentInChildren<Text>().text;
			seen.AppendLine("[" + t.name + (caption == "" ? "" : ": " + caption) + "]");
			return;
		}
		if (t.GetComponent<Text>() is Text text) seen.AppendLine(t.name + ": " + text.text);
		if (t.GetComponent<Image>() is Image image)
			seen.AppendLine(t.name == "energyBar" ? "energyBar: " + Mathf.RoundToInt(image.fillAmount * 100) + "%" : "(" + t.name + ")");
		for (int i = 0; i < t.childCount; i++) Describe(t.GetChild(i), seen);
	}
}

// The tower's joint: each fixed step the blocks stand in a rigid line on the pivot's angle, as a
// hinged tower would.
public class TowerJoint : MonoBehaviour {
	/// <summary>
	/// This runs only in frames where Time.timeScale is above 0, because RunFrame sends FixedUpdate
	/// only then, so the blocks stay put while paused.
	/// </summary>
	void FixedUpdate() {
		Transform pivot = transform.GetChild(0);
		float angle = pivot.localEulerAngles.z * Mathf.Deg2Rad;
		for (int i = 1; i < transform.childCount; i++) {
			Transform block = transform.GetChild(i);
			// Block i sits i units out along the leaning line. At a pivot angle of 90 degrees,
			// block 1 is at (-1, 0), so positive angles lean left.
			block.localPosition = new Vector3(-i * Mathf.Sin(angle), i * Mathf.Cos(angle), 0);
			block.localEulerAngles = pivot.localEulerAngles;
		}
	}
}
