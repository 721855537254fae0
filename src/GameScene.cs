using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The race's road and pickups. Made on first use in the loaded scene, so it goes with the scene.
/// The road is ROAD_COUNT tiles of the Resources prefab "Road", each ROAD_LENGTH long in z around
/// its pivot; items come from the pools of Item, one spawn group every ITEM_GAP ahead of the car.
/// </summary>
public class GameScene : MonoBehaviour
{
    private const float ROAD_LENGTH = 100;
    private const int ROAD_COUNT = 6;
    private const float ITEM_GAP = 60;
    private const float ITEM_AHEAD = 300;
    private const int COIN_ROW = 5;
    private const float COIN_SPACE = 10;

    private static GameScene _instance;

    public List<Item> list_items = new List<Item>();

    private List<Transform> roads = new List<Transform>();
    private bool poolsReady;
    private float nextItemZ;

    public static GameScene Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("GameScene").AddComponent<GameScene>();
            }
            return _instance;
        }
    }

    public static GameObject LoadGameObject(string name)
    {
        return Instantiate(Resources.Load<GameObject>(name));
    }

    public void InitScene()
    {
        if (!poolsReady)
        {
            Item.Init();
            poolsReady = true;
        }
        float camZ = Game.Instance.cameraTrans.position.z;
        for (int i = 0; i < ROAD_COUNT; i++)
        {
            if (roads.Count <= i)
            {
                Transform road = LoadGameObject("Road").transform;
                road.parent = transform;
                roads.Add(road);
            }
            roads[i].position = new Vector3(0, 0, camZ + i * ROAD_LENGTH);
        }
        nextItemZ = Game.Instance.mycarTrans.position.z + ITEM_GAP * 2;
        SpawnItems();
    }

    public void UpdateGround()
    {
        // A tile wholly behind the camera moves to the front of the road.
        float camZ = Game.Instance.cameraTrans.position.z;
        foreach (Transform road in roads)
        {
            if (road.position.z + ROAD_LENGTH * 0.5f < camZ)
            {
                road.position += new Vector3(0, 0, ROAD_COUNT * ROAD_LENGTH);
            }
        }
        SpawnItems();
        for (int i = list_items.Count - 1; i >= 0; i--)
        {
            list_items[i].Update();
        }
    }

    // Fills the road up to ITEM_AHEAD before the car: mostly a row of coins in one lane, else one
    // magnet, god, life or giant item.
    private void SpawnItems()
    {
        float carZ = Game.Instance.mycarTrans.position.z;
        while (nextItemZ < carZ + ITEM_AHEAD)
        {
            float x = Global.RANDOM_OBJ_POSX[Random.Range(0, Global.RANDOM_OBJ_POSX.Length)];
            int roll = Random.Range(0, 100);
            if (roll < 70)
            {
                for (int i = 0; i < COIN_ROW; i++)
                {
                    AddItem(0, new Vector3(x, 0, nextItemZ + i * COIN_SPACE));
                }
            }
            else
            {
                AddItem(roll < 78 ? 1 : roll < 86 ? 2 : roll < 92 ? 3 : 4, new Vector3(x, 0, nextItemZ));
            }
            nextItemZ += ITEM_GAP;
        }
    }

    private void AddItem(int type, Vector3 pos)
    {
        // An empty pool leaves the spot empty.
        Item item = Item.CreateInstance(type, pos);
        if (item != null)
        {
            list_items.Add(item);
        }
    }

    public List<Item> GetItem(int type)
    {
        return list_items.FindAll(item => item.Type == type);
    }

    public void ClearRoadItem()
    {
        foreach (Item item in list_items)
        {
            item.Dispose();
        }
        list_items.Clear();
    }

    public void RemoveItemCollider()
    {
        foreach (Item item in list_items)
        {
            item.RemoveItemCollider();
        }
    }

    public void DestroyGameScene()
    {
        ClearRoadItem();
        foreach (Transform road in roads)
        {
            Destroy(road.gameObject);
        }
        roads.Clear();
    }
}
