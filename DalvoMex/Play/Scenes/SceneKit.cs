// The host's part of a Unity scene file: small helpers that place GameObjects, UI elements, blank art and prefabs.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
	public static class SceneKit
	{
		// ---- objects ----
		public static GameObject Obj(string name, Transform parent = null, bool active = true)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
				go.transform.SetParent(parent, false);
			if (!active)
				go.SetActive(false);
			return go;
		}

		public static GameObject Obj(string name, GameObject parent, bool active = true)
		{
			return Obj(name, parent != null ? parent.transform : null, active);
		}

		// Adds a component and sets its Inspector fields before the engine sends Awake (scene builds defer messages).
		public static T Add<T>(GameObject go, Action<T> inspector = null) where T : Component
		{
			T c = go.AddComponent<T>();
			if (inspector != null)
				inspector(c);
			return c;
		}

		public static T With<T>(string name, GameObject parent, Action<T> inspector = null) where T : Component
		{
			return Add(Obj(name, parent), inspector);
		}

		// ---- art (blank placeholders named after their path) ----
		public static T Art<T>(string path) where T : UnityEngine.Object
		{
			T art = (T)Activator.CreateInstance(typeof(T), true);
			art.name = path;
			return art;
		}

		public static Sprite Sprite(string path) { return Art<Sprite>(path); }
		public static AudioClip Clip(string path) { return Art<AudioClip>(path); }

		// ---- scene basics ----
		public static Camera MainCamera(Vector3 position)
		{
			GameObject go = Obj("Main Camera");
			go.tag = "MainCamera";
			go.transform.position = position;
			Camera cam = Add<Camera>(go);
			Add<AudioListener>(go);
			return cam;
		}

		public static EventSystem EventSystem()
		{
			return With<EventSystem>("EventSystem", null);
		}

		public static GameObject Canvas(string name, int sortingOrder = 0)
		{
			GameObject go = Obj(name);
			Add<Canvas>(go, c => c.sortingOrder = sortingOrder);
			return go;
		}

		public static GameObject Panel(string name, GameObject parent, bool active = true)
		{
			return Obj(name, parent, active);
		}

		// ---- UI elements ----
		public static Text Label(string name, GameObject parent, string text)
		{
			return With<Text>(name, parent, t => t.text = text ?? "");
		}

		public static Image Picture(string name, GameObject parent, Sprite sprite)
		{
			return With<Image>(name, parent, i => i.sprite = sprite);
		}

		public static InputField Field(string name, GameObject parent)
		{
			return With<InputField>(name, parent);
		}

		public static Slider Bar(string name, GameObject parent, float min, float max, float value)
		{
			return With<Slider>(name, parent, s => { s.minValue = min; s.maxValue = max; s.value = value; });
		}

		// A UI Button with its Image and caption; onClick as the Inspector's OnClick list would call it.
		public static Button Button(string name, GameObject parent, string caption, UnityAction onClick)
		{
			GameObject go = Obj(name, parent);
			Add<Image>(go);
			Button b = Add<Button>(go);
			if (onClick != null)
				b.onClick.AddListener(onClick);
			Label("Text", go, caption);
			return b;
		}

		// The game's MenuButton (it reads the Image on its object) with its caption.
		public static MenuButton MenuButton(string name, GameObject parent, string caption, ButtonAction action, string kind = "")
		{
			GameObject go = Obj(name, parent);
			Add<Image>(go);
			MenuButton mb = Add<MenuButton>(go, m => { m.action = action; m.kind = kind; });
			Label("Text", go, caption);
			return mb;
		}

		// ---- 3D ----
		public static GameObject Box(string name, GameObject parent, Vector3 position, Vector3 size)
		{
			GameObject go = Obj(name, parent);
			go.transform.position = position;
			go.transform.localScale = size;
			Add<MeshRenderer>(go, r => r.sharedMaterial = new Material { name = name });
			Add<BoxCollider>(go);
			return go;
		}

		// A shop the player opens with E, found by its tag.
		public static T Shop<T>(string name, string tag, GameObject parent, Vector3 position) where T : Component
		{
			GameObject shop = Box(name, parent, position, new Vector3(1.5f, 2, 1.5f));
			shop.tag = tag;
			return Add<T>(shop);
		}

		// A slot of the gun shop: buys weapon id for its price (none for what every player carries).
		public static void GunSlot(GameObject parent, Weapon weapon, int id, int price)
		{
			if (!weapon.AddOnStart)
				Slot(parent, weapon, id, price, "UI/slotSelected", "UI/slot", "UI/slotLocked");
		}

		// The loadout's slots (the lobby's and the match's "My weapons"): one per gun (GameWeapons 2+).
		public static void LoadoutSlots(GameObject panel)
		{
			var weapons = GameResources.instance ? GameResources.instance.GameWeapons : PlayerPrefab.Weapons();
			for (int i = 2; i < weapons.Count; i++)
				Slot(panel, weapons[i], i, 100 * i, "Loadout/selected", "Loadout/unselected", "Loadout/locked");
		}

		// A WeaponSlot for weapon id: its icon, its price (shown where guns are bought), a lock below the weapon's
		// level, and the slot's three looks.
		static void Slot(GameObject parent, Weapon weapon, int id, int price, string selected, string unselected, string locked)
		{
			GameObject slot = Obj(weapon.Name, parent);
			Add<Image>(slot);
			Image icon = Picture("Icon", slot, weapon.Icon);
			Text priceText = Label("Price", slot, "");
			GameObject lockIcon = Picture("Lock", slot, Sprite("UI/lock")).gameObject;
			lockIcon.SetActive(false);
			Add<LevelRequirement>(slot, l => l.Level = weapon.LevelRequired);
			Add<WeaponSlot>(slot, w =>
			{
				w.WeaponId = id;
				w.weaponPrice = price;
				w.weaponPriceText = priceText;
				w.Ico = icon;
				w.Lock = lockIcon;
				w.selected = Sprite(selected);
				w.unselected = Sprite(unselected);
				w.locked = Sprite(locked);
			});
		}

		// ---- prefabs ----
		// Makes a GameObject a prefab loadable by path (out of the scene, sent no messages until instantiated).
		public static GameObject Prefab(string path, GameObject root)
		{
			Resources.Register(path, root);
			return root;
		}
	}

	/// <summary>
	/// What the editor wires to a 3D object's mouse click: calls a public method of a component when the
	/// object is clicked (OnMouseUpAsButton). The target reference is remapped when cloned.
	/// </summary>
	public class ClickCall : MonoBehaviour
	{
		public MonoBehaviour target;
		public string method;

		void OnMouseUpAsButton()
		{
			if (target == null || string.IsNullOrEmpty(method))
				return;
			MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
			if (m == null)
			{
				Debug.LogError("ClickCall: " + target.GetType().Name + " has no method " + method);
				return;
			}
			m.Invoke(target, null);
		}
	}
}
