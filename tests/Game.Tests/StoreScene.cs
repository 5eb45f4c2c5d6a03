// The scene parts that the gun, shop, offer and service tests share, built as the editor's scene
// and prefabs hold them: the menu cameras, the sound players and blurred background that the
// persistent SoundManager and PopupHelper prefabs carry, and the generic popup with its layouts.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class StoreScene : System.IDisposable
{
	public readonly GameObject root;
	readonly int gold, diamonds;
	readonly Global.MenuPages page = Global.ActivePage;

	// Starts the game and builds the menu scene's cameras under a root that Dispose destroys,
	// with the balances that Dispose puts back.
	public StoreScene()
	{
		TestGame.Start();
		gold = PlayerData.gold;
		diamonds = PlayerData.diamonds;
		root = new GameObject("TestMenu");
		root.AddComponent<Camera>();
		root.AddComponent<OrthoCam>();
		Child(root, "BlendCam").AddComponent<Camera>().gameObject.AddComponent<BlendRenderCam>();
		Prefabs();
	}

	// Closes what a test left open, drops the popups that the game instantiated and puts the
	// balances back.
	public void Dispose()
	{
		if (PopupHelper.Instance.activePopupController != null) PopupHelper.ClosePopup(true, null, true);
		Settle();
		foreach (KeyValuePair<string, AnimationHelper> popup in new List<KeyValuePair<string, AnimationHelper>>(PopupHelper.Instance.popups))
		{
			if (popup.Value != null) Object.DestroyImmediate(popup.Value.gameObject);
		}
		PopupHelper.Instance.popups.Clear();
		Object.DestroyImmediate(root);
		PlayerData.SetGold(gold);
		PlayerData.SetDiamonds(diamonds);
		Global.ActivePage = page;
	}

	static void Prefabs()
	{
		if (Resources.Load<PopupDataSO>("PopupDataSO") != null) return;
		SoundManager sounds = SoundManager.Instance;
		foreach (FieldInfo field in typeof(SoundManager).GetFields())
		{
			if (field.FieldType != typeof(SoundPlayer) || field.GetValue(sounds) != null) continue;
			SoundPlayer player = Child(sounds.gameObject, field.Name).AddComponent<SoundPlayer>();
			player.source = player.gameObject.AddComponent<AudioSource>();
			field.SetValue(sounds, player);
		}
		SpriteManager.Instance.itemHashMap = Maps(8);
		SpriteManager.Instance.diamondIAPHashMap = Maps(7);
		Resources.AddAsset("SpriteOneManager", GameObject.CreatePrefab("SpriteOneManager").AddComponent<SpriteOneManager>().gameObject);
		SpriteFourManager four = GameObject.CreatePrefab("SpriteFourManager").AddComponent<SpriteFourManager>();
		four.goldIAP = new Sprite[7];
		four.diamondIAP = new Sprite[7];
		four.usableItems = new Sprite[10];
		Resources.AddAsset("SpriteFourManager", four.gameObject);
		SpriteThreeManager three = GameObject.CreatePrefab("SpriteThreeManager").AddComponent<SpriteThreeManager>();
		three.energyIAP = new Sprite[4];
		Resources.AddAsset("SpriteThreeManager", three.gameObject);
		PopupHelper popups = PopupHelper.Instance;
		popups.BlendBG = Child(popups.gameObject, "BlendBG").AddComponent<MeshRenderer>();
		popups.blurBGRenderer = Child(popups.gameObject, "BlurBG").AddComponent<MeshRenderer>();
		popups.blurBGRenderer.sharedMaterial = new Material(Shader.Find("Blur"));
		popups.blurCam = Child(popups.gameObject, "BlurCam").AddComponent<MenuBlur>();

		// Layouts 0..20 alike: three lines, one icon, three buttons and the side purchase panel.
		PopupDataSO data = ScriptableObject.CreateInstance<PopupDataSO>();
		data.popupData = new PopupData[21];
		for (int i = 0; i < data.popupData.Length; i++)
		{
			TextData text = new TextData(Vector3.zero, TextAnchor.MiddleCenter, 40, Color.white);
			ButtonData button = new ButtonData(new SpriteData(), text, new SignData(text, new SpriteData(), true), null, Vector3.zero, Button.ButtonType.Normal, BasicButton.AnimationType.yellowBtn);
			data.popupData[i] = new PopupData
			{
				texts = new[] { text, text, text },
				icons = new SpriteData[1],
				buttons = new[] { button, button, button },
				additionalWindow = new AdditionalWindowData(text, new SpriteData(), text, null, true)
			};
		}
		// The offer layouts by template: four lines, one icon, one button.
		data.specialOfferPopupData = new SpecialOfferPopupData[5];
		for (int i = 0; i < data.specialOfferPopupData.Length; i++)
		{
			data.specialOfferPopupData[i] = new SpecialOfferPopupData
			{
				texts = new TextData[4],
				icons = new SpriteData[1],
				buttons = new ButtonData[1],
				meshes = new MeshData[0]
			};
		}
		Resources.AddAsset("PopupDataSO", data);

		GameObject prefab = GameObject.CreatePrefab("GenericPopup");
		PopupGenericController popup = prefab.AddComponent<PopupGenericController>();
		popup.animationHelper = prefab.AddComponent<AnimationHelper>();
		popup.animationHelper.anim = prefab.AddComponent<Animation>();
		popup.animationHelper.holder = popup.mainWindow = Child(prefab, "Window");
		popup.labels.Add(Label<StringIconLabel>(popup.mainWindow, "Label"));
		popup.icons.Add(Child(popup.mainWindow, "Icon").AddComponent<SpriteRenderer>());
		popup.buttons = new PopupButtonController[3];
		for (int i = 0; i < 3; i++)
		{
			PopupButtonController slot = popup.buttons[i] = Child(popup.mainWindow, "Button" + i).AddComponent<PopupButtonController>();
			slot.button = slot.gameObject.AddComponent<Button>();
			slot.button.btnText = Label<StringLabel>(slot.gameObject, "Text");
			slot.button.bg = Child(slot.gameObject, "BG").AddComponent<SpriteRenderer>();
			slot.button.script = slot.gameObject.AddComponent<PopupButton>();
			slot.button.script.button = slot.button.bg;
			slot.button.script.grayscaleElements = new SpriteRenderer[0];
			slot.button.script.control = popup;
			slot.button.script.methodToCall = "DoAction" + (i + 1);
			slot.sign = Child(slot.gameObject, "Sign").AddComponent<SignController>();
			slot.sign.text = Label<StringIconLabel>(slot.sign.gameObject, "Text");
			slot.sign.BG = slot.sign.gameObject.AddComponent<SpriteRenderer>();
			popup.popupButtons.Add(slot.button);
		}
		AdditionalWindowDataController side = popup.additionalWindowsController = Child(prefab, "Iap").AddComponent<AdditionalWindowDataController>();
		side.amountTextMesh = Label<StringIconLabel>(side.gameObject, "Amount");
		side.priceTextMesh = Label<StringIconLabel>(side.gameObject, "Price");
		side.itemIcon = side.gameObject.AddComponent<SpriteRenderer>();
		Resources.AddAsset("GenericPopup", prefab);
	}

	static SpriteManager.IDMap[] Maps(int count)
	{
		SpriteManager.IDMap[] maps = new SpriteManager.IDMap[count];
		for (int i = 0; i < count; i++) maps[i] = new SpriteManager.IDMap();
		return maps;
	}

	// The generic popup on screen, as PopupHelper keeps it.
	public static PopupGenericController ActivePopup
	{
		get { return (PopupGenericController)PopupHelper.Instance.activePopupController; }
	}

	// Steps frames until no menu or popup animation is counted as running (their watchdogs end a
	// count whose animation event never comes within 4 seconds).
	public static void Settle()
	{
		for (int i = 0; i < 300 && (Global.animationCounter > 0 || PopupHelper.popupAnimationCount > 0); i++)
		{
			EngineHost.Step();
		}
		EngineHost.Step();
	}

	// The menu's controller and top bar, with the page on screen. The controller's own start
	// sets up the whole menu; here it only holds the back button and the hidden profile, so it
	// does not run.
	public MainMenuController MenuBars(Global.MenuPages shown)
	{
		MainMenuController menu = Child(root, "Menu").AddComponent<MainMenuController>();
		menu.enabled = false;
		GameObject profile = Child(menu.gameObject, "Profile");
		profile.SetActive(false);
		menu.profile = profile.AddComponent<ProfileManager>();
		GameObject top = Child(root, "TopBar");
		top.SetActive(false);
		TopBarController bar = top.AddComponent<TopBarController>();
		bar.cash = Label<StringLabel>(top, "Cash");
		bar.diamonds = Label<StringLabel>(top, "Diamonds");
		bar.energy = Label<StringLabel>(top, "Energy");
		bar.energyBar = Child(top, "EnergyBar").AddComponent<BarMaskNew>();
		bar.backButtonText = Child(top, "BackText");
		bar.backButtonXSprite = top.AddComponent<SpriteRenderer>();
		bar.backBtn = ClickButton<BasicButton>(top, "Back");
		bar.energyPlus = ClickButton<BasicButton>(top, "EnergyPlus");
		bar.diamondPlus = ClickButton<BasicButton>(top, "DiamondPlus");
		bar.goldPlus = ClickButton<BasicButton>(top, "GoldPlus");
		bar.freeGoldButton = ClickButton<BasicButton>(top, "FreeGold");
		top.SetActive(true);
		menu.specialOfferCam = Child(root, "OfferCam").AddComponent<SpecialOfferCam>();
		menu.specialOfferCam.previewHolder = Child(root, "OfferPreview").transform;
		menu.specialOfferCam.offerGunCam = menu.specialOfferCam.gameObject.AddComponent<Camera>();
		menu.specialOfferCam.offerRtMat = new Material((Shader)null);
		menu.specialOfferCam.specialOfferCamPos = Enumerable.Range(0, 15).Select(i => Child(root, "OfferCamPos" + i).transform).ToArray();
		Global.ActivePage = shown;
		return menu;
	}

	// The menu's bar that shows the boosts as they are added.
	public void ItemBar()
	{
		GameObject bar = Child(root, "ItemBar");
		bar.SetActive(false);
		ItemBar items = bar.AddComponent<ItemBar>();
		items.stateListener = bar.AddComponent<StateListener>();
		items.itemBarAnimationHelper = bar.AddComponent<AnimationHelper>();
		items.itemBarAnimationHelper.anim = bar.AddComponent<Animation>();
		items.scaleCurve = new AnimationCurve();
		items.recharger = Label<StringLabel>(bar, "Recharger");
		items.stunGrenade = Label<StringLabel>(bar, "StunGrenade");
		items.crystalBullet = Label<StringLabel>(bar, "CrystalBullet");
		bar.SetActive(true);
	}

	public static T ClickButton<T>(GameObject parent, string name) where T : BasicButton
	{
		T button = Child(parent, name).AddComponent<T>();
		button.button = button.gameObject.AddComponent<SpriteRenderer>();
		button.grayscaleElements = new[] { button.button };
		return button;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	public static T Label<T>(GameObject parent, string name) where T : FontLabel
	{
		GameObject go = Child(parent, name);
		TextMesh text = go.AddComponent<TextMesh>();
		T label = go.AddComponent<T>();
		label.display = text;
		StringIconLabel icons = label as StringIconLabel;
		if (icons != null) icons.meshRenderer = go.AddComponent<MeshRenderer>();
		return label;
	}
}
