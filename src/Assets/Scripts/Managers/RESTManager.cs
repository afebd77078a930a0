/*
 * Creates a persistent RESTManager object on first access. Unity runs Awake inside AddComponent,
 * so Awake stores the instance before the getter returns it.
 */
using UnityEngine;

using Assets.Storage;

namespace Assets.Scripts.Managers
{
	public class RESTManager : MonoBehaviour
	{
		static RESTManager instance;

		public static RESTManager Instance { 
			get {
				if(instance == null)
				{
					GameObject go = SelveFenUtils.NewGameObject("RESTManager", Tags.Untagged, SelveFenUtils.IconType.Tab, SelveFenUtils.IconColor.Gray);
					go.AddComponent<RESTManager>();
					DontDestroyOnLoad(go);
				}

				return instance;
			}
		}

		void Awake()
		{
			instance = this;
		}
	}
}
