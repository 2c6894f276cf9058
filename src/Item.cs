using UnityEngine;

// A thing that can be carried; the item types are inactive templates held by the dungeon.
[System.Serializable]
public class Item : MonoBehaviour {
}
