/*
 * One block of the tower: it copies the selected cube model, colours it and swings along the
 * diagonal until Drop, then falls and scores on its first contact. It shares state through
 * GameController.Instance: CanDrop is set once the block is ready and cleared on Drop, a scoring
 * landing makes it LastCube and spawns the next block, and falling below CurrentYForDestroy
 * without landing ends the game.
 */
using UnityEngine;

public class GameCube : MonoBehaviour
{
    private bool dropped;
    private bool landed;
    private float direction = 1;

    void Start()
    {
        GameObject model = Instantiate(GameController.Instance.openedCubes[GameController.Instance.CurrentCubeModel], transform);
        // The gradient is read from 1 down to 0.1 in steps of 0.1, repeating every ten drops:
        // after 13 drops it is read at 0.7.
        Color32 selectedColor = GameController.Instance.Gradients[GameController.Instance.SelectedColor].Evaluate(1f - GameController.Instance.CubesDropped % 10 * 0.1f);
        if (model.GetComponent<MeshRenderer>() != null)
        {
            model.GetComponent<MeshRenderer>().materials[0].color = selectedColor;
        }
        for (int j = 0; j < model.transform.childCount; j++)
        {
            model.transform.GetChild(j).GetComponent<MeshRenderer>().materials[0].color = selectedColor;
        }
        GameController.Instance.CanDrop = true;
    }

    void Update()
    {
        if (GameController.Instance.GameLose)
        {
            return;
        }
        if (!dropped)
        {
            // Along the diagonal through the tower's centre, from (-4, y, 4) to (4, y, -4) and back.
            Vector3 position = transform.position;
            position.x += direction * GameController.Instance.CubesSpeed * Time.deltaTime;
            // Clamping keeps x in [-4, 4]: at speed 5 and 0.02 s a frame, x moves 0.1, so 3.95
            // becomes 4.05, is set to 4, and turns back.
            if (Mathf.Abs(position.x) >= 4)
            {
                position.x = Mathf.Clamp(position.x, -4, 4);
                direction = -direction;
            }
            position.z = -position.x;
            transform.position = position;
        }
        else if (!landed && transform.position.y < GameController.Instance.CurrentYForDestroy)
        {
            landed = true;
            GameController.Instance.GameOver();
        }
    }

    public void Drop()
    {
        GameController.Instance.CanDrop = false;
        dropped = true;
        GetComponent<Rigidbody>().isKinematic = false;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (!dropped || landed || GameController.Instance.GameLose)
        {
            return;
        }
        landed = true;
        Vector3 lastPosition = GameController.Instance.LastCube.transform.position;
        // The miss is the larger of the x and z distances from LastCube; under 0.2 it counts as
        // perfect and snaps the cube onto LastCube.
        float offset = Mathf.Max(Mathf.Abs(transform.position.x - lastPosition.x), Mathf.Abs(transform.position.z - lastPosition.z));
        if (offset < 0.2f)
        {
            GameController.Instance.PerfectDrops++;
            transform.position = new Vector3(lastPosition.x, transform.position.y, lastPosition.z);
            if (GameController.Instance.SFX)
            {
                GameObject sound = Instantiate(Resources.Load<GameObject>("PerfectScoreSound"), transform.position, new Quaternion());
                sound.GetComponent<AudioSource>().pitch = 1 + 0.1f * GameController.Instance.PerfectDrops;
            }
        }
        else
        {
            GameController.Instance.PerfectDrops = 0;
            GameController.Instance.ShakeCamera(offset);
        }
        GameController.Instance.LastCube = gameObject;
        GameController.Instance.SpawnNewCube(true);
        // A streak raises the score: the third perfect drop in a row gives 4 points and pitch 1.3,
        // while a miss gives 1.
        GameController.Instance.AddToScore(1 + GameController.Instance.PerfectDrops);
    }
}
