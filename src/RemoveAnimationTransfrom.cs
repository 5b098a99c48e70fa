/*
 * Pins a weapon part to its parent. Each LateUpdate overwrites the local position with (0, 0, z)
 * and the rotation with the stored angles, while the button handlers step an angle by 90° or z by
 * 0.05.
 */
using UnityEngine;

public class RemoveAnimationTransfrom : MonoBehaviour
{
    private float rx = 0;
    private float ry = 0;
    private float rz = 0;
    private float z = 0;
    
    void LateUpdate(){
        this.transform.localPosition = new Vector3(0f, 0f, z);
        this.transform.localRotation = Quaternion.Euler(rx, ry, rz);
    }
    
    public void xReverse(){
        // Wraps at 360, so 270 becomes 0.
        rx = (rx + 90) % 360;
    }
    
    public void yReverse(){
        ry = (ry + 90) % 360;
    }
    
    public void zReverse(){
        rz = (rz + 90) % 360;
    }

    public void zPlus(){
        z += 0.05f;
    }
    
    public void zMinus(){
        z -= 0.05f;
    }
}
