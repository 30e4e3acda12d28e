/*
 * Keeps a sliding window of the most recent vectors and returns their mean.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VectorAverager {

    int howManyVectorsToKeep;
    int size;
    Queue<Vector3> vectors;

    public VectorAverager(int howManyVectorsToKeep) {
        this.howManyVectorsToKeep = howManyVectorsToKeep;
        vectors = new Queue<Vector3>();
    }

    public void AddVector(Vector3 vector) {
         vectors.Enqueue(vector);
         size++;
         // The oldest vectors drop out first, and with a limit of zero each added vector is
         // removed at once.
         while (size > howManyVectorsToKeep) {
            vectors.Dequeue();
            size--;
         }
    }

    public void Clear() {
        vectors.Clear();
        size = 0;
    }

    public Vector3 GetAverage() {
        // An empty window yields the zero vector instead of dividing by zero.
        if (size == 0) return Vector3.zero;
        Vector3 sum = Vector3.zero;
        foreach (var v in vectors) {
            sum += v;
        }
        // For example, (2,0,0) and (4,0,0) sum to (6,0,0), and multiplying by 1/2 gives (3,0,0).
        return sum * (1f / size);
    }

}
