/*
 * Applies one sorting layer name to every Renderer under its GameObject, both in the editor and at
 * runtime. Setting Layer to a new value reapplies it immediately, while Start and the Execute
 * context-menu entry apply the serialized value.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
/// <summary>
/// 设置子物体Renderer的排序层级。
/// </summary>
[ExecuteInEditMode]
public class SpriteRenderDeep : MonoBehaviour
{
	[SerializeField] private string strLayer = string.Empty;
	public string Layer
	{
		get { return strLayer; }
		set
		{
            // Assigning the current name does nothing.
            if (value != strLayer)
            {
                strLayer = value;
                SetMeshDeep(gameObject);
            }
        }
	}
 
    private void SetMeshDeep(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // GetComponentsInChildren includes the object itself, but without includeInactive,
        // renderers on inactive children are left unchanged.
        Renderer[] renderers = go.transform.GetComponentsInChildren<Renderer>();
        if (renderers != null && renderers.Length > 0)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].sortingLayerName = Layer;
            }
        }

        Renderer[] porentRenders = GetComponentsInChildren<Renderer>();
        if (porentRenders != null)
        {
            for (int i = 0; i < porentRenders.Length; i++)
            {
                if (porentRenders[i] != null)
                {
                    porentRenders[i].sortingLayerName = Layer;
                }
            }
        }   
    }
    
    private void Start()
    {
        SetMeshDeep(gameObject);
    }

    [ContextMenu("Execute")]
    public void Execute()
	{
        SetMeshDeep(gameObject);
	}
}
