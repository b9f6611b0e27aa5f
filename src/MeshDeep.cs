/*
 * Applies one sorting layer name and order to every MeshRenderer and SkinnedMeshRenderer under the
 * object, so meshes can be layered by sorting order. ExecuteInEditMode lets Start apply the
 * serialized values in the editor too. The Layer and SortingOrder setters reapply only on a real
 * change, and Execute reapplies by hand from the context menu.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshDeep : MonoBehaviour
{
    [SerializeField]
    private int sortingOrder = 0;
    [SerializeField]
    private string strLayer = string.Empty;

    public string Layer
    {
        get
        {
            return strLayer;
        }

        set
        {
            if (value != strLayer)
            {
                strLayer = value;
                SetMeshDeep(this.gameObject);
            }
        }
    }

    public int SortingOrder
    {
        get
        {
            return sortingOrder;
        }

        set
        {
            if (value != sortingOrder)
            {
                sortingOrder = value;
                SetMeshDeep(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Sets both values before a single pass, instead of running two passes through the setters.
    /// </summary>
    public void SetSorting(string layer, int sorting)
    {
        if (strLayer != layer || sorting != SortingOrder)
        {
            strLayer = layer;
            sortingOrder = sorting;
            SetMeshDeep(this.gameObject);
        }
    }

    private void SetMeshDeep(GameObject go)
    {
        if (go == null)
            return;

        // By default GetComponentsInChildren skips inactive objects, so renderers on inactive
        // children are left alone until another pass runs after they activate.
        MeshRenderer[] meshRens = go.transform.GetComponentsInChildren<MeshRenderer>();
        if (meshRens != null && meshRens.Length > 0)
        {
            for (int i = 0; i < meshRens.Length; i++)
            {
                if (meshRens[i] != null)
                {
                    meshRens[i].sortingLayerName = Layer;
                    meshRens[i].sortingOrder = SortingOrder;
                }
            }
        }

        // Uses this component's own search. That matches go because the only caller passes
        // this.gameObject.
        var skinnedMeshRen = GetComponentsInChildren<SkinnedMeshRenderer>();
        if (skinnedMeshRen != null)
        {
            for (int i = 0; i < skinnedMeshRen.Length; i++)
            {
                if (skinnedMeshRen[i] != null)
                {
                    skinnedMeshRen[i].sortingLayerName = Layer;
                    skinnedMeshRen[i].sortingOrder = SortingOrder;
                }
            }
        }
    }
	// Use this for initialization
	void Start () {
        SetMeshDeep(this.gameObject);
	}

    [ContextMenu("Execute")]
    public void Execute()
    {
        SetMeshDeep(this.gameObject);
    }
}
