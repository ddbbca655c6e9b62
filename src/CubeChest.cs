using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On wake, spawns a hidden copy of every cube model, tinted from the selected gradient, and picks
/// one index not yet listed in the comma-separated "Cubes" preference. It saves that pick at once
/// and asks the game and menu controllers to refresh. A coroutine then flickers through random
/// models before settling on the pick, and a collision turns on an effect child with sound and
/// particles. Child 0 holds the models, child 1 is shown just before the last flicker, and child 2
/// is shown on impact.
/// </summary>
public class CubeChest : MonoBehaviour {

    public int cubeToOpen = -1;

	// Use this for initialization
	void Awake () {

        for(int i = 0; i < GameController.Instance.cubesModels.Length; i++)
        {
            GameObject cube = Instantiate(GameController.Instance.cubesModels[i], transform.GetChild(0));

            // The tint steps down the gradient with the last digit of the dropped count. For 13
            // dropped, 3 * 0.1 gives an evaluation point of 0.7, and values run from 1 down to
            // 0.1.
            Color32 selectedColor = GameController.Instance.Gradients[GameController.Instance.SelectedColor].Evaluate(1f - GameController.Instance.CubesDropped % 10 * 0.1f);
            if (cube.GetComponent<MeshRenderer>() != null)
            {
                cube.GetComponent<MeshRenderer>().materials[0].color = selectedColor;
            } 
            for (int j = 0; j < cube.transform.childCount; j++)
            {
                cube.transform.GetChild(j).GetComponent<MeshRenderer>().materials[0].color = selectedColor;
            }
            cube.SetActive(false);
        }

        List<int> cubesNoOpenned = new List<int>();
        List<int> myCubes = new List<int>();
        //get the cubes that are openned in a random order
        string[] savedCubes = PlayerPrefs.GetString("Cubes").Split(',');
        for (int j = 0; j < savedCubes.Length; j++)
        {
            int currCube;
            int.TryParse(savedCubes[j], out currCube);
            myCubes.Add(currCube);
        }

        for (int j = 0; j < GameController.Instance.cubesModels.Length; j++)
        {
            if (!myCubes.Contains(j))
            {
                cubesNoOpenned.Add(j);
            }
        }

        // Random.Range with ints excludes the upper bound, so any unopened index can be picked,
        // and at least one must remain.
        cubeToOpen = cubesNoOpenned[UnityEngine.Random.Range(0, cubesNoOpenned.Count)];
        // The pick is saved before the reveal animation runs, so it is already stored once Awake
        // finishes.
        PlayerPrefs.SetString("Cubes", PlayerPrefs.GetString("Cubes") + "," + cubeToOpen);
        GameController.Instance.RefreshOpenedCubes();
        MenuController.Instance.RefreshShop();

        StartCoroutine(Randomizer());
    }

    private void OnCollisionEnter(Collision collision)
    {
        transform.GetChild(2).gameObject.SetActive(true);
        if (GameController.Instance.SFX)
        {
            var audio1 = Instantiate(Resources.Load<GameObject>("PerfectScoreSound"), transform.position, new Quaternion());
            audio1.GetComponent<AudioSource>().pitch = 0.9f;
        }
               

        Vector3 itemToSpawnPos = new Vector3(0, transform.position.y + 1.5f, 0);
        GameObject g = Instantiate(Resources.Load("StaticTowerParticle")) as GameObject;
        g.transform.position = itemToSpawnPos;

    }

    IEnumerator Randomizer()
    {
        // Twenty-five swaps over three seconds give a 0.12 second wait each. lastCube starts at 0,
        // so the first swap hides model 0.
        float seconds = 3;
        int times = 25;
        int lastCube = 0;

        for(int i = 0; i < times; i++ )
        {
            if (GameController.Instance.SFX)
            {
                Instantiate(Resources.Load<GameObject>("RandomizeSound"), transform.position, new Quaternion());
            }
            transform.GetChild(0).GetChild(lastCube).gameObject.SetActive(false);
            if (i != times - 1)
            {
                lastCube = UnityEngine.Random.Range(0, transform.GetChild(0).childCount);
            }
            else
            {
                lastCube = cubeToOpen;
            }
            transform.GetChild(0).GetChild(lastCube).gameObject.SetActive(true);
            if(i == times - 2)
            {
                transform.GetChild(1).gameObject.SetActive(true);
            }
            yield return new WaitForSeconds(seconds / times);
        }


    }

	
}
