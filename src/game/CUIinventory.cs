/*
 * Runs an inventory bar of UI slots, one per panel child, updated through a static method. A
 * change for a sprite already in a slot adjusts that slot; otherwise the first empty slot takes
 * the sprite. A slot hides and clears its sprite when its count reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class CUIinventory : MonoBehaviour
	{

		private static CUIinventory Instance;
		private CInventoryUIObject[] inventoryUI_list;
		public GameObject inventory_panel;

		void OnEnable()
		{
			Instance = this;
		}
	
		// Use this for initialization
		void Start()
		{
			// The last two panel children get no slot; for example, seven children give five
			// slots, from children 0 to 4.
			inventoryUI_list = new CInventoryUIObject[inventory_panel.transform.childCount-2];
			for (int i = 0; i < inventoryUI_list.Length; i++)
			{
				Transform transform = inventory_panel.transform.GetChild(i);
				inventoryUI_list[i] = new CInventoryUIObject(transform.gameObject);
			}
		}

		/// <summary>
		/// Does nothing for a null sprite, with no enabled instance, or when every slot holds
		/// another sprite.
		/// </summary>
		public static void ChangeInventoryObject(Sprite _sprite, int _count)
		{
			if (Instance == null)
				return;

			if (_sprite == null) 
				return;
		
			for (int i = 0; i < Instance.inventoryUI_list.Length; i++)
			{
				CInventoryUIObject invObj = Instance.inventoryUI_list[i];
				if (invObj.getIconSprite() == _sprite)
				{
					invObj.changeCount(_count);
					return;
				}
			}

			for (int i = 0; i < Instance.inventoryUI_list.Length; i++)
			{
				CInventoryUIObject invObj = Instance.inventoryUI_list[i];
				if (invObj.getIconSprite() == null)
				{
					invObj.setIconSprite(_sprite);
					invObj.changeCount(_count);
					return;
				}
			}

		}

	}

	class CInventoryUIObject
	{

		private GameObject base_image;
		private Text count_text;
		private ParticleSystem flash; 
		private Image icon_image;

		private int count;

		public CInventoryUIObject(GameObject _base_image)
		{
			this.base_image = _base_image;
			// Takes the second Image found in the slot's hierarchy.
			icon_image = base_image.GetComponentsInChildren<Image>()[1];
			count_text = base_image.GetComponentInChildren<Text>();
			flash = base_image.GetComponentInChildren<ParticleSystem>();
			count = 0;
			setIconSprite(null);

			base_image.SetActive(false);
		}

		public void changeCount(int add)
		{
			count = count + add;
			// Clamps at zero, so count 2 plus -5 leaves 0 and frees the slot.
			if (count <= 0)
			{
				count = 0;					
				base_image.SetActive(false);
				setIconSprite(null);
			}
			else
			{
				count_text.text = count.ToString();
				// Only additions show the slot, but any nonzero result replays the flash.
				if (add > 0)
					base_image.SetActive(true);
				flash.Stop();
				flash.Play();
			}
		}

		public Sprite getIconSprite()
		{
			return icon_image.sprite;
		}

		public void setIconSprite(Sprite _sprite)
		{
			icon_image.sprite = _sprite;
		}
	}
}
