/*
 * Runs two-stage drop tables. A group rolls once to pick at most one package by cumulative
 * probability. The chosen package then rolls each of its items on its own, and each success spawns
 * a count through ItemCollect.DoDrop.
 */
using UnityEngine;

[System.Serializable]
public class DropData
{
    public DropGroup[] groups;
    public DropPackage[] packages;

    [System.Serializable]
    public struct DropGroup
    {
        public int id;
        public float[] props;
        public int[] packages;

        public void TryDrop(Vector3 pos)
        {
            DropData data = GameManager.Instance.config.dropData;
            float roll = Random.Range(0, 1f);

            // Example: props {0.2, 0.5} and roll 0.6 give totals 0.2 then 0.7, so the second
            // package drops; a roll above the sum of props drops nothing.
            float total = 0;
            for (int i = 0; i < packages.Length; i++)
            {
                int id = packages[i];
                // props is read at the same index as packages, so it needs at least as many
                // entries.
                total += props[i];
                if (total > roll)
                {
                    System.Array.Find(data.packages, (pk) => pk.id == id).TryDrop(pos);
                    break;
                }
            }
        }
    }

    [System.Serializable]
    public struct DropPackage
    {
        public int id;
        public DropItem[] drops;

        public void TryDrop(Vector3 pos)
        {
            for (int i = 0; i < drops.Length; i++)
            {
                drops[i].TryDrop(pos);
            }
        }
    }

    [System.Serializable]
    public struct DropItem
    {
        public int dropId;
        public int min;
        public int max;
        [Range(0, 1f)]
        public float prop;

        public void TryDrop(Vector3 pos)
        {
            float roll = Random.Range(0, 1f);

            if (prop > roll)
            {
                // Integer Random.Range leaves max out, so min 1 and max 3 give 1 or 2, and equal
                // bounds give min.
                int count = Random.Range(min, max);
                ItemCollect.DoDrop(new DropInfo(dropId, count), pos);
            }
        }
    }
}
