/*
 * Switches one renderer between a shared dead material, loaded from Resources in Start, and a live
 * material picked by robot tag; armor components call RendDeath on a hit and RendReborn
 * afterwards.
 */
using UnityEngine;

public class LightStatus : MonoBehaviour
{

    public Material meshRender;
    public Material liveMeshRender;
    public Material diedMeshRender;
    public Renderer rend;
    public Texture texture;

    // Start is called before the first frame update
    void Start()
    {
        rend = GetComponent<Renderer>();
        diedMeshRender = Resources.Load("RobotDie") as Material;
        if (diedMeshRender == null)
        {
            Debug.Log("Cannot find RobotDie material!");
            return;
        }
            
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        
    }

    public void RendDeath()
    {
        // Assigning sharedMaterial puts the asset itself on the renderer instead of creating a
        // copy for this object.
        rend.sharedMaterial = diedMeshRender;
    }

    public void RendReborn(string botName)
    {
        string mat;
        // Only the tags B1, B2, R1 and R2 map to a material; any other tag logs an error and tries
        // to load the name error.
        switch (botName)
        {
            case "B1":
                mat = "ChassisB0";
                break;
            case "B2":
                mat = "ChassisB1";
                break;
            case "R1":
                mat = "ChassisR0";
                break;
            case "R2":
                mat = "ChassisR1";
                break;
            default:
                mat = "error";
                Debug.Log("Bot Name Error");
                break;
        }

        liveMeshRender = Resources.Load(mat) as Material;
        // A failed load logs a message and leaves the current material in place, so the light
        // stays dead.
        if (liveMeshRender == null)
        {
            Debug.Log("Cannot find "+mat+"Material!");
            return;
        }
        rend.sharedMaterial = liveMeshRender;
        
    }
}
