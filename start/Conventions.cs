// The host's part: how scenes and prefabs, which are not written, are built from the project's classes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Conventions
{
	// Each scene that SequenceManager.ChangeSequence is given, and the project's components its root carries.
	public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>
	{
		{ "DataCheck", new[] { typeof(SeqDataCheck) } },
		{ "TitleTop", new[] { typeof(SeqTitle) } },
		{ "Map", new[] { typeof(SeqMap), typeof(SeqMapTutorial) } },
		{ "Party", new[] { typeof(SeqParty), typeof(SeqPartyTutorial) } },
		{ "Event", new[] { typeof(SeqEvent) } },
		{ "Battle", new[] { typeof(BattleManager), typeof(SeqBattleTutorial) } },
		{ "BattleResult", new[] { typeof(SeqResult) } },
		{ "Weapon", new[] { typeof(SeqWeapon), typeof(SeqWeaponTutorial) } },
		{ "Shop", new[] { typeof(SeqShop) } },
		{ "GreatBattle", new[] { typeof(SeqGreatBattle) } },
		{ "Reward", new[] { typeof(SeqReward), typeof(SeqRewardTutorial) } },
		{ "Lottery", new[] { typeof(SeqLottery), typeof(SeqLotteryTutorial) } },
		{ "Present", new[] { typeof(SeqPresent), typeof(SeqPresentTutorial) } },
		{ "Option", new[] { typeof(SeqOption) } },
		{ "Intro", new[] { typeof(SeqIntro) } },
		{ "EffectMainQuestClear", new[] { typeof(SeqEffectScenarioClear) } },
		{ "EffectHeroQuestClear", new[] { typeof(SeqEffectScenarioClear) } },
		{ "Empty", new Type[0] },
	};

	// Prefab names that are not their class's name, and the components such a prefab carries.
	static readonly Dictionary<string, Type[]> PrefabTypes = new Dictionary<string, Type[]>(StringComparer.OrdinalIgnoreCase);

	// What a scene or prefab holds beyond filled fields; run on each built scene root and prefab.
	static readonly List<Action<GameObject>> Wirings = new List<Action<GameObject>>();

	static Dictionary<string, Type> _projectTypes;

	// Each area of the game registers its scenes' and prefabs' wiring in a file of its own.
	static partial void RegisterStartUp();
	static partial void RegisterBattle();
	static partial void RegisterLottery();
	static partial void RegisterParty();
	static partial void RegisterShop();
	static partial void RegisterMap();
	static partial void RegisterGreatBattle();

	static Conventions()
	{
		RegisterStartUp();
		RegisterBattle();
		RegisterLottery();
		RegisterParty();
		RegisterShop();
		RegisterMap();
		RegisterGreatBattle();
		// The battle's UI cameras carry the library's UICamera, as the scene's do, so they show the UI in pixels.
		Wire<CameraManager>(cameras =>
		{
			cameras._guiCamera.gameObject.AddComponent<UICamera>();
			cameras._abilityGuiCamera.gameObject.AddComponent<UICamera>();
		});
	}

	// Runs the wiring on every T in the built object (inactive ones too).
	static void Wire<T>(Action<T> wire) where T : Component
	{
		Wirings.Add(go =>
		{
			foreach (var component in go.GetComponentsInChildren<T>(true))
				wire(component);
		});
	}

	// The first scene: AppInit and the logo panel, wired as the scene would be.
	public static void BuildFirstScene()
	{
		var root = new GameObject("AppInit");
		root.SetActive(false);
		var appInit = EngineHost.AddFilled<AppInit>(root);
		var logoObject = new GameObject("PanelDorbetorLogo");
		logoObject.SetActive(false);
		var logo = EngineHost.AddFilled<PanelDorbetorLogo>(logoObject);
		logo._appInit = appInit;
		logo._tweenLogo.onFinished.Add(new EventDelegate(() => logo.SendMessage("DoneFadeLogo")));
		root.SetActive(true);
		logoObject.SetActive(true);
	}

	public static void BuildScene(string name)
	{
		Type[] types;
		if (!Scenes.TryGetValue(name, out types))
		{
			Debug.LogError("no convention for scene " + name);
			return;
		}
		if (types.Length == 0)
			return;
		var root = new GameObject(name);
		root.SetActive(false);
		foreach (var type in types)
			EngineHost.AddFilled(root, type);
		Wire(root);
		root.SetActive(true);
	}

	static void Wire(GameObject built)
	{
		foreach (var wiring in Wirings)
			wiring(built);
	}

	// Untyped loads of art: what the folder holds, as a blank placeholder.
	static readonly Dictionary<string, Type> ArtFolders = new Dictionary<string, Type>
	{
		{ "/Animation/", typeof(AnimationClip) },
		{ "Motion/", typeof(AnimationClip) },
		{ "/Texture/", typeof(Texture2D) },
		{ "/Materials/", typeof(Material) },
		{ "Shader/", typeof(Shader) },
	};

	// Assets an area makes or finishes itself (motion clips, models with their parts); the first that answers wins.
	static readonly List<Func<string, Type, UnityEngine.Object>> AssetMakers = new List<Func<string, Type, UnityEngine.Object>>();

	public static UnityEngine.Object LoadAsset(string path, Type type)
	{
		foreach (var maker in AssetMakers)
		{
			var asset = maker(path, type);
			if (asset != null)
				return asset;
		}
		return DefaultAsset(path, type);
	}

	// A text resource the game holds; a prefab path ".../Panel_X" gets the component PanelX when that class exists,
	// else an empty object.
	static UnityEngine.Object DefaultAsset(string path, Type type)
	{
		// The game's text resources (src/Resources/PATH.txt, copied beside the program).
		string text = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
		if ((type == typeof(UnityEngine.Object) || type == typeof(TextAsset)) && System.IO.File.Exists(text))
			return new TextAsset(System.IO.File.ReadAllText(text));
		if (type == typeof(UnityEngine.Object))
		{
			foreach (var folder in ArtFolders)
				if (path.Contains(folder.Key))
					return Resources.Load(path, folder.Value);
		}
		else if (type != typeof(GameObject))
			return null;
		string name = path.Substring(path.LastIndexOf('/') + 1);
		var prefab = EngineHost.CreatePrefab(name);
		Type[] components;
		Type component;
		if (PrefabTypes.TryGetValue(name, out components))
		{
			foreach (var each in components)
				EngineHost.AddFilled(prefab, each);
		}
		else if (ProjectTypes().TryGetValue(name.Replace("_", ""), out component))
			EngineHost.AddFilled(prefab, component);
		Wire(prefab);
		return prefab;
	}

	static Dictionary<string, Type> ProjectTypes()
	{
		if (_projectTypes == null)
		{
			_projectTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
			foreach (var type in typeof(AppInit).Assembly.GetTypes())
			{
				if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsGenericTypeDefinition && !type.IsNested)
					_projectTypes[type.Name] = type;
			}
		}
		return _projectTypes;
	}
}
