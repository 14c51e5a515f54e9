/*
 * Spins the attached transform with ever-growing speed, restarting upright on each enable.
 */
using UnityEngine;

public class LevelPassTips_SpeedUpPointer : MonoBehaviour
{
    private float _speed = 10f;

    private void OnEnable()
    {
        base.transform.up = Vector3.up;
        _speed = 180f;
    }

    private void Update()
    {
        Quaternion turn = Quaternion.AngleAxis(Time.deltaTime * _speed, Vector3.back);
        // Speed grows 540 degrees per second each second: 180 at enable, 720 one second later.
        _speed += Time.deltaTime * 360 * 1.5f;
        base.transform.up = turn * base.transform.up;
    }
}
