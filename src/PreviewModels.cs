using UnityEngine;
using System.Collections.Generic;

public class PreviewModels : MonoBehaviour
{
    /// <summary>
    /// The preview
    /// </summary>
    public GameObject[] previewPrefabs;

    /// <summary>
    ///  current Preview GameObject
    /// </summary>
    private GameObject curPreview = null;

    /// <summary>
    /// Dictionnary containing Model ready to Preview
    /// </summary>
    private Dictionary<string, GameObject> prefabsByName = new Dictionary<string, GameObject>();

    /// <summary>
    /// Dictionary.Add throws on two prefabs with the same name, and a null entry in previewPrefabs
    /// throws here too.
    /// </summary>
    void Awake()
    {
        foreach( GameObject prefabObject in previewPrefabs )
            prefabsByName.Add( prefabObject.name, prefabObject ); 
    }

    /// <summary>
    /// The old preview is removed before the name is checked, so a null, empty or unknown name
    /// clears the preview and returns false.
    /// </summary>
    public bool SetPreview( string name )
    {
        // destroy current if any
        if( curPreview != null )
        {
           Destroy( curPreview);
           curPreview = null;
        }

        // nullity checker
        if(string.IsNullOrEmpty(name))
            return false;

        // loaded model
        GameObject curPrefabToPreview = null;
        if( !prefabsByName.TryGetValue( name, out curPrefabToPreview ) )
            return false;

        //! instanciate a clone of the prefabModel
        curPreview = Instantiate(curPrefabToPreview) as GameObject;
        // The local transform is reset after parenting so the clone sits at this object's origin
        // with unit scale, whatever the prefab's own values.
        curPreview.transform.parent = transform;
        curPreview.transform.localScale = Vector3.one;
        curPreview.transform.localRotation = Quaternion.identity;
        curPreview.transform.localPosition = Vector3.zero;

        return true;
    }
}
