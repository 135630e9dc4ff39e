using UnityEngine;

/// <summary>Holds the prefabs and materials the game scene builds from, set in the inspector.</summary>
public class PrefabSupport : MonoBehaviour
{
    public static PrefabSupport Instance;

    public GameObject[] ballPrefabs;
    public GameObject shadowPrefab;
    public Material[] roadMaterials;
    public Material[] skyboxMaterials;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
