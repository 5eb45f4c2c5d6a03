using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Popups, options and input rebinding over the menu scene as MenuScene builds it.
public class PopupTests
{
	// The info popup opens with its texts; its OK button runs the handler given and closes it.
	[Fact]
	public void AnInfoPopupsButtonRunsItsHandlerAndClosesIt()
	{
		using (MenuScene scene = new MenuScene())
		{
			scene.Load();
			bool ok = false;
			PopupHelper.CreateInfoPopup(string.Empty, "popup_connection_error", "button_ok", null, () => ok = true);
			MenuScene.Settle();
			PopupGenericController popup = (PopupGenericController)PopupHelper.Instance.activePopupController;
			Assert.Equal("Connection error. Please try again later.", popup.labels[1].display.text);

			MenuScene.Tap(popup.buttons[0].button.script);
			MenuScene.Settle();
			Assert.True(ok);
			Assert.Null(PopupHelper.Instance.activePopupController);
			Assert.False(PopupHelper.PopupIsActive());
			Assert.Empty(scene.errors);
		}
	}

	// Sensitivity, sound and language set in the options popup are saved; after the player and the
	// language are loaded back, the options popup shows them again.
	[Fact]
	public void OptionsSetInThePopupSurviveASaveAndLoad()
	{
		using (MenuScene scene = new MenuScene())
		{
			BasicButton options = MenuScene.Add<BasicButton>(scene.root.transform, "Options", b => { b.control = scene.menu; b.methodToCall = "OpenOptionsPage"; });
			Application.systemLanguage = SystemLanguage.German;
			try
			{
				scene.Load();
				MenuScene.Tap(options);
				MenuScene.Settle();
				BasicPopupController popup = PopupHelper.Instance.activePopupController;
				SensitivityManager sensitivity = popup.GetComponentInChildren<SensitivityManager>();
				SwitchButton sound = popup.GetComponentsInChildren<SwitchButton>().First(s => s.type == SwitchButton.SwitchButtonType.Sound);
				for (int i = 0; i < 10; i++) sensitivity.sensitivitySlider.Drag(Vector3.right);
				string shown = sensitivity.label.text;
				MenuScene.Tap(sound);
				MenuScene.Tap(popup.GetComponentInChildren<LangPopup>().Button.GetComponent<PopupButton>());
				MenuScene.Tap(popup.GetComponentsInChildren<PopupButton>().First(b => b.methodToCall == "ClosePopup"));
				MenuScene.Settle();
				Assert.Null(PopupHelper.Instance.activePopupController);

				PlayerPrefs.Save();
				PlayerPrefsController.Instance.LoadPrefsLocal();
				StringManager.Load();
				MenuScene.Tap(options);
				MenuScene.Settle();
				Assert.Equal("de", StringManager.currentLangId);
				Assert.Equal(shown, sensitivity.label.text);
				Assert.Equal("Aus", sound.text.display.text);
				Assert.NotEqual("50", shown);
			}
			finally
			{
				Application.systemLanguage = SystemLanguage.English;
				StringManager.SwitchTo("en");
				Options.soundOn = true;
				PlayerPrefs.DeleteKey("Sensitivity");
			}
			Assert.Empty(scene.errors);
		}
	}

	// The options popup's sound switch silences the game's sounds (a button click) and its music
	// switch the music (the menu music, a player on the Music mixer); Tapjoy's view mutes both
	// while it shows.
	[Fact]
	public void TheSoundAndMusicSwitchesSilenceTheGameAndTapjoysViewMutesBoth()
	{
		using (MenuScene scene = new MenuScene())
		{
			SoundManager sounds = SoundManager.Instance;
			SoundPlayer sceneMusic = MenuScene.Add<SoundPlayer>(scene.root.transform, "Music", p => { p.mixer = SoundPlayer.MixerType.Music; p.source = p.GetComponent<AudioSource>(); });
			Func<SoundPlayer, bool> audible = p => !p.source.mute && (p.source.ignoreListenerVolume || AudioListener.volume > 0f);
			try
			{
				scene.Load();
				Assert.True(sounds.menuMusic.source.isPlaying);
				PopupHelper.ShowOptionsPopup();
				MenuScene.Settle();
				SwitchButton[] switches = PopupHelper.Instance.activePopupController.GetComponentsInChildren<SwitchButton>();
				MenuScene.Tap(switches.First(s => s.type == SwitchButton.SwitchButtonType.Sound));
				Assert.False(audible(sounds.buttonClick));
				Assert.True(audible(sounds.menuMusic));
				Assert.True(audible(sceneMusic));
				MenuScene.Tap(switches.First(s => s.type == SwitchButton.SwitchButtonType.Music));
				Assert.False(audible(sounds.menuMusic));
				Assert.False(audible(sceneMusic));

				Options.soundOn = Options.musicOn = true;
				Assert.True(audible(sounds.buttonClick));
				Assert.True(audible(sounds.menuMusic));
				TapjoyManager.HandleViewDidOpen(0);
				Assert.False(audible(sounds.buttonClick));
				Assert.False(audible(sounds.menuMusic));
				TapjoyManager.HandleViewDidClose(0);
				Assert.True(audible(sounds.buttonClick));
				Assert.True(audible(sounds.menuMusic));
			}
			finally
			{
				Options.Mute = false;
				Options.soundOn = Options.musicOn = true;
			}
			Assert.Empty(scene.errors);
		}
	}

	// A pad button rebound to back in the rebind window goes back: on Main it asks whether to quit.
	[Fact]
	public void APadButtonReboundToBackOpensTheExitPopupOnMain()
	{
		using (MenuScene scene = new MenuScene())
		{
			InputRebindWindow window = MenuScene.Add<InputRebindWindow>(scene.root.transform, "Rebind");
			window.gameObject.SetActive(false);
			BasicButton rebindBack = MenuScene.Add<BasicButton>(window.transform, "Cancel", b => { b.control = window; b.methodToCall = "RebindCancelJoyKey"; });
			Global.gamePadEnabled = true;
			try
			{
				scene.Load();
				window.Show();
				MenuScene.Tap(rebindBack);
				MenuScene.Press(KeyCode.JoystickButton8);
				Assert.Equal("JoyB8", window.cancelJoy.display.text);
				// Pressing the pad button already bound ends the next rebind unsaved.
				PlayerPrefsController.prefsContainer.padConfigurations.Clear();
				MenuScene.Tap(rebindBack);
				MenuScene.Press(KeyCode.JoystickButton8);
				Assert.Empty(PlayerPrefsController.prefsContainer.padConfigurations);
				MenuScene.Press(KeyCode.Escape);
				Assert.False(window.gameObject.activeSelf);

				MenuScene.Press(KeyCode.JoystickButton8);
				PopupGenericController popup = (PopupGenericController)PopupHelper.Instance.activePopupController;
				Assert.Equal("Do you really want to quit?", popup.labels[1].display.text);
			}
			finally
			{
				MultiPadController.ResetToDefault();
				Global.gamePadEnabled = false;
			}
			Assert.Empty(scene.errors);
		}
	}
}
