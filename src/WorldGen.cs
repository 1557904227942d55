/*
 * Builds the climb as rows of platforms 8 units apart, adding a row on top as the player climbs
 * and destroying the oldest, so the list holds maxlength rows including the spawn platform.
 * currentLevel is the next row's height, and Player reads it as its death line.
 */
using System.Collections;
using UnityEngine;

public class WorldGen : MonoBehaviour
{
    [SerializeField]
    private GameObject[] platforms;
    [SerializeField]
    private GameObject spawnPlatform;
    [SerializeField]
    private Transform player;
    [SerializeField]
    private int maxlength;

    [HideInInspector]
    public static float currentLevel;

    private ArrayList levels;

    // Start is called before the first frame update
    void Start()
    {
        levels = new ArrayList();
        levels.Add(spawnPlatform);

        currentLevel = 8;

        // Start spawns maxlength minus one rows beside the spawn platform; with maxlength 5 they
        // sit at 8, 16, 24 and 32.
        for (int i = 0; i < maxlength - 1; i++)
        {
            SpawnLevel(currentLevel);
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Passing the third-oldest row adds a new row on top.
        if (player.position.y > ((GameObject)levels[2]).transform.position.y)
        {
            SpawnLevel(currentLevel);
        }

        if (levels.Count > maxlength)
        {
            GameObject level = (GameObject)levels[0];
            levels.RemoveAt(0);
            Destroy(level);

        }

    }

    void SpawnLevel(float y)
    {
        GameObject levelParent = new GameObject();
        levelParent.transform.position = new Vector3(0, y);
        // Integer Range gives 1, 2 or 3, shared by the whole row.
        float speed = Random.Range(1, 4);
        bool moving = Random.Range(0, 2) == 1;
        for(int i = -5; i < 5; i++)
        {

            // Each of the ten slots, with x from -25 to 20, gets a platform two times in three.
            if(Random.Range(0, 3) != 1)
            {
               GameObject platform = Instantiate(platforms[Random.Range(0, platforms.Length)], levelParent.transform);
                platform.transform.localPosition = new Vector3(i * 5f, 0, 0);
                
                if(moving)
                {
                    platform.GetComponent<Object>().setSpeed(speed);

                }

            }

        }
        levelParent.transform.parent = this.transform;
        levels.Add(levelParent);
        currentLevel += 8;

    }

}
