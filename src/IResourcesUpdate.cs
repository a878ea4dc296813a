/*
 * Internal contract, since it has no access modifier, with one UpdateResources method.
 */
using UnityEngine;

interface IResourcesUpdate
{
    void UpdateResources();
}
