/*
 * Colors a collectible cube and its particle effect from a gradient. On any trigger contact it
 * awards one point, spawns a floating "+1" label at its position and removes itself.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BonusCube : MonoBehaviour {

    public GameObject[] myCubes;

    public void SetColors(Gradient gradient)
    {
        // The system is stopped before its start color changes and played again afterward, so new
        // particles take the gradient's two end colors.
        GetComponent<ParticleSystem>().Stop();
        ParticleSystem.MainModule system = GetComponent<ParticleSystem>().main;
        system.startColor = new ParticleSystem.MinMaxGradient(gradient.Evaluate(0f), gradient.Evaluate(1f));
        GetComponent<ParticleSystem>().Play();
        foreach (var cube in myCubes)
        {
            cube.GetComponent<MeshRenderer>().materials[0].color = gradient.Evaluate(UnityEngine.Random.Range(0f, 1f));
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        GameController.Instance.AddToScore(1);
        GameObject bonusCanvas = Instantiate(Resources.Load<GameObject>("Canvas (Bonus Cube)"));
        bonusCanvas.transform.GetChild(0).GetComponent<Text>().text = "+1";
        bonusCanvas.GetComponent<RectTransform>().anchoredPosition3D = this.transform.position;
        Destroy(this.gameObject);
    }
}
