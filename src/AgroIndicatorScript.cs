/*
 * Flashes this object's renderer for two seconds each time the watched character enters combat,
 * then keeps it hidden until that character leaves combat and enters it again.
 */
using UnityEngine;
using System.Collections;

public class AgroIndicatorScript : MonoBehaviour 
{
    public Character entity;
    private bool canShowIcon;

    void Start()
    {
        canShowIcon = true;
    }


    void FixedUpdate()
    {
        if(canShowIcon)
        { 
            if(!entity.inCombat)
            { 
                transform.GetComponent<Renderer>().enabled = false;
            }

            else if(canShowIcon)
            {  
                // Clearing the flag first means later steps in the same combat skip this branch,
                // so only one coroutine starts.
                canShowIcon =false;
                transform.GetComponent<Renderer>().enabled = true;
                StartCoroutine(WaitCoroutine()); 
            }
        }

        else if(!canShowIcon && !entity.inCombat) 
        {
            canShowIcon = true;
        }
    }
    
    IEnumerator WaitCoroutine()
    {
        yield return new WaitForSeconds(2);
        transform.GetComponent<Renderer>().enabled = false;
    }
}
