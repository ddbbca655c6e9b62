using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every physics step, applies a gradient and background color to cubes, backdrop sprites, the
/// camera and its effects, and rebuilds a text record of the three colors. The boolean fields act
/// as inspector switches. saveColor and random reset themselves after one use, while refresh keeps
/// acting on every step for as long as it is set.
/// </summary>
public class ColorCreator : MonoBehaviour {

    public string createdColor;
    public Gradient _GRADIENT;
    public Color32 _BACKGROUND;
    public bool saveColor;
    public bool refresh;
    public bool random;
    //References
    public List<GameObject> cubes;
    public GameObject bottomGradients;
    public GameObject mainCamera;

	private void FixedUpdate()
    {

        // The record is built before the random switch runs, so after a random pick it shows the
        // new colors only from the next step.
        createdColor = "@@@#" + ColorUtility.ToHtmlStringRGB(_BACKGROUND) + "@#" + ColorUtility.ToHtmlStringRGB(_GRADIENT.Evaluate(0f)) + "@#" + ColorUtility.ToHtmlStringRGB(_GRADIENT.Evaluate(1f));
        if (saveColor)
        {
            saveColor = false;
            System.IO.File.AppendAllText(Application.dataPath + "/Resources/Colors.txt", createdColor);
        }

        for (int i = 0; i < cubes.Count; i++)
        {
            // Steps start at 1/Count rather than 0. With four cubes they are 0.25, 0.5, 0.75 and
            // 1, so the last cube gets the gradient's end color.
            float step = (i + 1f) * (1f / cubes.Count);
            cubes[i].GetComponent<MeshRenderer>().materials[0].color = _GRADIENT.Evaluate(step);
        }

        for(int i = 0; i < bottomGradients.transform.childCount; i++)
        {
            bottomGradients.transform.GetChild(i).GetComponent<SpriteRenderer>().color = _BACKGROUND;
        }

        mainCamera.GetComponent<Camera>().backgroundColor = _BACKGROUND;
        //effects
        mainCamera.transform.GetChild(0).GetComponent<SpriteRenderer>().color = _GRADIENT.Evaluate(UnityEngine.Random.Range(0.45f, 0.55f));

        if (refresh)
        {
            // Deactivating and reactivating the particle child restarts it so the new start colors
            // show, and this repeats every step while refresh is set.
            mainCamera.transform.GetChild(1).gameObject.SetActive(false);
            ParticleSystem.MainModule system = mainCamera.transform.GetChild(1).GetComponent<ParticleSystem>().main;
            system.startColor = new ParticleSystem.MinMaxGradient(_GRADIENT.Evaluate(0f), _GRADIENT.Evaluate(1f));
            mainCamera.transform.GetChild(1).gameObject.SetActive(true);
        }

        if (random)
        {
            random = false;
            Gradient gradient = new Gradient();

            var colors = new GradientColorKey[2];
            colors[0].color = UnityEngine.Random.ColorHSV();
            colors[0].time = 0.0f;
            colors[1].color = UnityEngine.Random.ColorHSV();
            colors[1].time = 1.0f;

            var alphas = new GradientAlphaKey[2];
            alphas[0].alpha = 1.0f;
            alphas[0].time = 0.0f;
            alphas[1].alpha = 1.0f;
            alphas[1].time = 1.0f;

            gradient.SetKeys(colors, alphas);

            _GRADIENT = gradient;
            _BACKGROUND = UnityEngine.Random.ColorHSV();
        }
    }
}
