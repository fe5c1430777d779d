// Host: plays the Unity engine's part by building the menu screens (what their Unity prefabs and scene objects hold):
// each screen's "...UI" root with the screen's widgets below it (so hiding the root hides them), and the blank-art
// prefabs: coin pack panels, ground type panels, language buttons, fruit machine reels, reel symbols, pay table rows,
// payout coins, free gifts, the album's "new" label, GameUI3D's score label if no other builder made it; the train
// screen's panel and its buttons.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class MenuPrefabs
{
	public static void Build(GameObject gameManager)
	{
		Game game = gameManager.GetComponent<Game>();

		GameUI_CoinStore coinStore = game.gameUI_coinStore;
		coinStore.coinStoreUI = root(coinStore, "coinStoreUI");
		coinStore.prefab_coin_pack_panel = panel("prefab_coin_pack_panel", 100, "coinsText", "priceText", "saleText", "highlightText");
		widgets(coinStore, coinStore.coinStoreUI);

		game.gameUI_trainScreen.prefab_train_screen_panel_1 = trainPanel();

		// The Store: its offers inside activeUI, each other state's panel with its caption
		GameUI_Store store = game.gameUI_store;
		store.storeUI = root(store, "storeUI");
		store.activeUI = Engine.CreateChild(store.storeUI, "activeUI", typeof(RectTransform));
		store.coinMultiplierButton = offer(store.activeUI, "coinMultiplierButton", store, "OnCoinMultiplierButtonPressed", "TitleText", "PriceText", "SubtitleText");
		store.disableAdsButton = offer(store.activeUI, "disableAdsButton", store, "OnDisableAdsButtonPressed", "TitleText", "PriceText", "SubtitleText");
		store.restorePurchasesButton = offer(store.activeUI, "restorePurchasesButton", store, "OnRestorePurchasesButtonPressed", "TitleText", "SubtitleText");
		store.storeRestorePurchasesButton = store.restorePurchasesButton.gameObject;
		store.refreshingUI = caption(store.storeUI, "refreshingUI", "CoinStore.Refreshing");
		store.offlineUI = caption(store.storeUI, "offlineUI", "CoinStore.Offline");
		store.purchasingUI = caption(store.storeUI, "purchasingUI", "CoinStore.Purchasing");
		store.restoringUI = caption(store.storeUI, "restoringUI", "Store.Restoring");

		GameUI_GroundTypesScreen groundTypes = game.gameUI_groundTypesScreen;
		groundTypes.groundTypesScreenUI = root(groundTypes, "groundTypesScreenUI");
		groundTypes.prefab_ground_type_panel = panel("prefab_ground_type_panel", 120, "nameText", "statusText", "costText");
		widgets(groundTypes, groundTypes.groundTypesScreenUI);
		groundTypes.scrollViewContent = groundTypes.scrollView.content.gameObject;

		GameUI_FreeGift freeGift = game.gameUI_freeGift;
		freeGift.freeGiftUI = root(freeGift, "freeGiftUI");
		widgets(freeGift, freeGift.freeGiftUI);
		foreach (CLfreeGifts.FreeGift gift in gameManager.GetComponent<CLfreeGifts>().freeGifts)
			if (gift.prefab == null) gift.prefab = image("prefab_gift_" + gift.type);

		GameUI_Fruity fruity = game.gameUI_fruity;
		fruity.fruityUI = root(fruity, "fruityUI");
		widgets(fruity, fruity.fruityUI);
		foreach (GameUI_Fruity.ReelSymbol symbol in fruity.symbols)
			if (symbol.prefab == null) symbol.prefab = image("prefab_symbol_" + symbol.editorLabel);
		if (fruity.reels == null || fruity.reels.Length == 0) {
			fruity.reels = new FruityReel[3];
			for (int i = 0; i < fruity.reels.Length; i++) {
				GameObject reelObject = Engine.CreateChild(fruity.fruityUI, "reel" + (i + 1), typeof(RectTransform), typeof(FruityReel));
				reelObject.GetComponent<RectTransform>().anchoredPosition = new Vector2((i - 1) * 130, 0);
				FruityReel reel = reelObject.GetComponent<FruityReel>();
				reel.content = Engine.CreateChild(reelObject, "content", typeof(RectTransform)).GetComponent<RectTransform>();
				reel.stopSound = new AudioClip("stopSound");
				fruity.reels[i] = reel;
			}
		}
		fruity.prefab_payout_description = payoutDescription();
		fruity.prefab_payout_coin = Engine.CreatePrefab("prefab_payout_coin", typeof(RectTransform), typeof(Image), typeof(CLfruityPayoutCoin));

		GameUI_Album album = game.gameUI_album;
		album.albumUI = root(album, "albumUI");
		// The album camera's view is one passenger (one world unit) wide on the 9:16 screen
		album.albumCamera = Engine.CreateChild(album.gameObject, "albumCamera", typeof(Camera));
		album.albumCamera.GetComponent<Camera>().orthographicSize = 0.5f * 16 / 9;
		album.albumCharacterNewText = Engine.CreateChild(album.albumUI, "albumCharacterNewText", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		album.albumCharacterNewText.gameObject.AddComponent<UILocalizedText>().key = "Album.New";

		GameUI_Language language = game.gameUI_language;
		language.languageUI = root(language, "languageUI");
		language.prefab_language_button = panel("prefab_language_button", 80, "nameText", "selectedText");
		widgets(language, language.languageUI);

		GameUI_Credits credits = game.gameUI_credits;
		credits.creditsUI = root(credits, "creditsUI");
		widgets(credits, credits.creditsUI);

		GameUI_DebugMenu debugMenu = game.gameUI_debugMenu;
		debugMenu.debugMenuUI = root(debugMenu, "debugMenuUI");
		widgets(debugMenu, debugMenu.debugMenuUI);
		// The friends' score label that the debug menu's test scores add (GameUI3D.AddScore needs its Text)
		GameUI3D gameUI3D = gameManager.GetComponent<GameUI3D>();
		if (gameUI3D.prefab_score_text == null) {
			gameUI3D.prefab_score_text = Engine.CreatePrefab("prefab_score_text", typeof(RectTransform), typeof(Text));
		}
	}

	// The screen's root object, starting hidden as the screens' _Start leaves it
	static GameObject root(Component screen, string name)
	{
		GameObject go = Engine.CreateChild(screen.gameObject, name, typeof(RectTransform));
		go.layer = screen.gameObject.layer;
		go.SetActive(false);
		return go;
	}

	// A blank child of the root for each empty widget field of the screen, named after the field
	static void widgets(Component screen, GameObject root)
	{
		foreach (FieldInfo field in screen.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			Type type = field.FieldType;
			bool widget = type == typeof(Text) || type == typeof(RectTransform) || type == typeof(Transform) || type == typeof(ScrollRect)
				|| type == typeof(GameObject) && !field.Name.StartsWith("prefab_");
			if (!widget || (UnityEngine.Object)field.GetValue(screen) != null) continue;
			bool plain = type == typeof(GameObject) || type == typeof(Transform) || type == typeof(RectTransform);
			GameObject go = Engine.CreateChild(root, field.Name, plain ? new[] { typeof(RectTransform) } : new[] { typeof(RectTransform), type });
			go.layer = root.layer;
			if (type == typeof(ScrollRect))
				go.GetComponent<ScrollRect>().content = Engine.CreateChild(go, "content", typeof(RectTransform)).GetComponent<RectTransform>();
			field.SetValue(screen, type == typeof(GameObject) ? go : type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : (object)go.GetComponent(type));
		}
	}

	// A Store offer: a button that calls its handler, with the screen's "<button><suffix>" Text fields inside it
	static Button offer(GameObject parent, string name, Component screen, string method, params string[] suffixes)
	{
		GameObject go = Engine.CreateChild(parent, name, typeof(RectTransform), typeof(Image), typeof(Button));
		UIButtonHandler.Add(go, screen, method);
		foreach (string suffix in suffixes)
			screen.GetType().GetField(name + suffix).SetValue(screen, Engine.CreateChild(go, name + suffix, typeof(RectTransform), typeof(Text)).GetComponent<Text>());
		return go.GetComponent<Button>();
	}

	// A panel with its fixed caption
	static GameObject caption(GameObject parent, string name, string key)
	{
		GameObject go = Engine.CreateChild(parent, name, typeof(RectTransform));
		Engine.CreateChild(go, "text", typeof(RectTransform), typeof(Text)).AddComponent<UILocalizedText>().key = key;
		return go;
	}

	// A button panel (Image + Button) with a Text child per name
	static GameObject panel(string name, float height, params string[] texts)
	{
		GameObject prefab = Engine.CreatePrefab(name, typeof(RectTransform), typeof(Image), typeof(Button));
		prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(400, height);
		foreach (string text in texts) Engine.CreateChild(prefab, text, typeof(RectTransform), typeof(Text));
		return prefab;
	}

	// The TrainPanel prefab, laid out expanded: its widgets in the container of their [Header], a button's label inside
	// the button (so a hidden button hides its price), blank art, and the Animator for the NeedRefuel/NeedRepair warnings
	static GameObject trainPanel()
	{
		GameObject prefab = Engine.CreatePrefab("prefab_train_screen_panel_1", typeof(RectTransform), typeof(Animator));
		prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
		Animator animator = prefab.GetComponent<Animator>();
		animator.controller = "TrainPanel";
		animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		TrainPanel trainPanel = prefab.AddComponent<TrainPanel>();
		GameObject container = prefab;
		foreach (FieldInfo field in typeof(TrainPanel).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			Type type = field.FieldType;
			if (field.IsDefined(typeof(HeaderAttribute), false)) container = prefab;
			if (type == typeof(Sprite)) field.SetValue(trainPanel, new Sprite(field.Name));
			else if (type == typeof(AudioClip)) field.SetValue(trainPanel, new AudioClip(field.Name));
			else if (field.Name.StartsWith("prefab_")) field.SetValue(trainPanel, image(field.Name));
			else {
				bool label = field.Name.EndsWith("ButtonText");
				GameObject parent = label ? (GameObject)typeof(TrainPanel).GetField(field.Name.Replace("Text", "")).GetValue(trainPanel) : container;
				GameObject go = Engine.CreateChild(parent, field.Name,
					type == typeof(GameObject) ? new[] { typeof(RectTransform) } : new[] { typeof(RectTransform), type });
				field.SetValue(trainPanel, type == typeof(GameObject) ? go : (object)go.GetComponent(type));
				if (field.Name.EndsWith("Container")) container = go;
			}
		}
		trainPanel.trainContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(360, 60);
		trainPanel.detailsContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 250);
		return prefab;
	}

	static GameObject image(string name)
	{
		GameObject prefab = Engine.CreatePrefab(name, typeof(RectTransform), typeof(Image));
		prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(FruityReel.symbolSize, FruityReel.symbolSize);
		return prefab;
	}

	static GameObject payoutDescription()
	{
		GameObject prefab = Engine.CreatePrefab("prefab_payout_description", typeof(RectTransform), typeof(CLfruityPayoutDescription));
		prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 50);
		CLfruityPayoutDescription row = prefab.GetComponent<CLfruityPayoutDescription>();
		row.spriteContainer1 = Engine.CreateChild(prefab, "spriteContainer1", typeof(RectTransform));
		row.spriteContainer2 = Engine.CreateChild(prefab, "spriteContainer2", typeof(RectTransform));
		row.spriteContainer3 = Engine.CreateChild(prefab, "spriteContainer3", typeof(RectTransform));
		row.text1 = Engine.CreateChild(prefab, "text1", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		row.text2 = Engine.CreateChild(prefab, "text2", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
		return prefab;
	}
}
