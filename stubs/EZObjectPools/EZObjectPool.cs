// Stand-in for the EZObjectPools plug-in: inactive copies of a template made ahead under the pool and handed out placed and active.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize;
        readonly List<GameObject> objects = new List<GameObject>();
        bool filled;

        void Awake()
        {
            Fill();
        }

        void Fill()
        {
            if (filled || Template == null) return;
            filled = true;
            for (int i = 0; i < PoolSize; i++)
            {
                GameObject copy = Instantiate(Template, transform.position, Quaternion.identity, transform);
                copy.SetActive(false);
                objects.Add(copy);
            }
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot)
        {
            GameObject obj;
            return TryGetNextObject(pos, rot, out obj);
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            Fill();
            foreach (GameObject o in objects)
            {
                if (o == null || o.activeSelf) continue;
                o.transform.position = pos;
                o.transform.rotation = rot;
                o.SetActive(true);
                obj = o;
                return true;
            }
            obj = null;
            return false;
        }
    }
}
