/*
 * A projectile the stage spawns just beyond one side edge; Init sets its height and facing, and
 * Update flies it horizontally at 300 units/s while spinning it two turns per second.
 */
using UnityEngine;

public class GravityWeapon : MonoBehaviour
{
    public enum Type
    {
        Shuriken,
    }

    public Type type;
    bool toRightOrLeft;

    public void Init(StageGravityMan stage, bool toRightOrLeft, float posX)
    {
        this.toRightOrLeft = toRightOrLeft;

        // With bottom -100 and top 100 the height falls between -40 and 70.
        var pos = new Vector3(posX, Random.Range(stage.bottom + 60, stage.top - 30), 0);
        transform.position = pos;

        switch (type)
        {
            case Type.Shuriken:
                {
                    if (!toRightOrLeft)
                    {
                        GetComponent<SpriteRenderer>().flipX = true;
                    }
                }
                break;
        }
    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	    switch(type)
        {
            case Type.Shuriken:
                {
                    float speed = toRightOrLeft ? 300 : -300;
                    transform.position += new Vector3(speed, 0, 0) * Time.deltaTime;

                    // The spin sign is opposite to the travel direction.
                    transform.Rotate(new Vector3(0, 0, Time.deltaTime * 360 * 2 * (toRightOrLeft ? -1 : 1)));
                }
                break;
        }
	}
}
