using System.Collections.Generic;
using Core.Events;
using Core.Utils;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// The stack of screens. Each screen is a copy of its prefab created under the root canvas
	/// (the bootstrap's); only the top screen is active unless it was pushed as an overlay, which
	/// leaves the screen beneath it active. The device's back button, which reaches the game as the
	/// Escape key, raises GeneralEvents.SystemBackPressed.
	/// </summary>
	public class ScreenManager : MonoSingleton<ScreenManager>
	{
		private readonly List<Screen> m_screens = new List<Screen>();

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				GeneralEvents.SendSystemBackPressed();
			}
		}

		public Canvas GetCanvas()
		{
			return MonoSingleton<SpillzBootstrap>.Instance.GetRootCanvas();
		}

		/// <summary>
		/// The size of the canvas in canvas units.
		/// </summary>
		public Vector2 GetCanvasResolution()
		{
			Rect rect = ((RectTransform)GetCanvas().transform).rect;
			return new Vector2(rect.width, rect.height);
		}

		public Screen PushScreen(Screen screen, bool overlay)
		{
			Screen top = GetTopScreen();
			if (top != null && !overlay)
			{
				top.gameObject.SetActive(false);
			}
			Screen copy = Instantiate(screen, GetCanvas().transform);
			m_screens.Add(copy);
			return copy;
		}

		/// <summary>
		/// Destroys the top screen and pushes the new one in its place.
		/// </summary>
		public Screen ReplaceScreen(Screen screen, bool overlay)
		{
			RemoveTopScreen();
			return PushScreen(screen, overlay);
		}

		/// <summary>
		/// Destroys every screen and pushes the new one alone.
		/// </summary>
		public Screen ReplaceAllScreens(Screen screen, bool overlay)
		{
			while (m_screens.Count > 0)
			{
				RemoveTopScreen();
			}
			return PushScreen(screen, overlay);
		}

		/// <summary>
		/// Destroys the top screen and shows the one beneath it again.
		/// </summary>
		public void PopScreen()
		{
			RemoveTopScreen();
			Screen top = GetTopScreen();
			if (top != null)
			{
				top.gameObject.SetActive(true);
			}
		}

		private Screen GetTopScreen()
		{
			return m_screens.Count > 0 ? m_screens[m_screens.Count - 1] : null;
		}

		private void RemoveTopScreen()
		{
			Screen top = GetTopScreen();
			if (top != null)
			{
				Destroy(top.gameObject);
			}
			if (m_screens.Count > 0)
			{
				m_screens.RemoveAt(m_screens.Count - 1);
			}
		}
	}
}
