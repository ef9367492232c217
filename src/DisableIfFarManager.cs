/*
 * Every rate seconds, turns each registered object on or off by its 2D distance from the main
 * camera, so far objects go inactive and near ones come back.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableIfFarManager : MonoBehaviour
{
    public float max_distance = 40;
    public List<GameObject> objects = new List<GameObject>();
    public float rate = .4f;
    Transform cam;
    float timer;
    private void Awake()
    {
        cam = Camera.main.transform;
    }
    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= rate)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                // Vector2.Distance ignores z: a camera at (0,0,-10) and an object at (30,0,5) are
                // 30 apart, under the default 40, so the object stays active.
                if (Vector2.Distance(cam.position, objects[i].transform.position) > max_distance)
                    objects[i].SetActive(false);
                else
                    objects[i].SetActive(true);
            }
            // Reset to zero, so any time past rate is dropped.
            timer = 0;
        }
    }
    public void Register(GameObject go)
    {
        objects.Add(go);
    }
    private void OnDestroy()
    {
        objects.Clear();
    }
    [ContextMenu("Register Sprite Skins")]
    public void RegisterAll()
    {
    }
}
