/*
 * Singly linked chain of immutable values whose links change only through Combine and Decombine,
 * also exposed as + and -. Both change the left-hand chain in place and return its head.
 */
namespace Norsavex.Collections.Generic {
    public sealed class Node<TValue> {
        #region datas

        private Node<TValue> next;
        private readonly TValue value;
        #endregion datas

        #region new

        public Node(TValue value) {
            this.value = value;
        }

        #endregion new

        #region binding
        public TValue Value {
            get { return this.value; }
        }

        public bool IsLast {
            get { return next == null; }
        }

        public Node<TValue> Next {
            get { return this.next; }
        }

        public Node<TValue> Last() {
            return Node<TValue>.Last(this);
        }

        public static Node<TValue> operator +(Node<TValue> n1, Node<TValue> n2) {
            return Node<TValue>.Combine(n1, n2);
        }

        public static Node<TValue> operator -(Node<TValue> n1, Node<TValue> n2) {
            return Node<TValue>.Decombine(n1, n2);
        }

        #endregion binding

        #region statics

        /// <summary>
        /// Appends n2's whole chain after n1's last node. Example: (a→b) + (c→d) links b to c and
        /// returns a; a null n1 simply returns n2.
        /// </summary>
        public static Node<TValue> Combine(Node<TValue> n1, Node<TValue> n2) {
            if (n1 == null) {
                return n2;
            }

            Last(n1).next = n2;
            return n1;
        }

        /// <summary>
        /// Unlinks n2 by pointing its predecessor past it. Example: (a→b→c) - b sets a.next to c
        /// and returns a; if n2 is not in the chain, n1 comes back unchanged.
        /// </summary>
        public static Node<TValue> Decombine(Node<TValue> n1, Node<TValue> n2) {
            if (n2 == null) {
                return n1;
            }

            // When n2 is the head itself, the result is null.
            if (object.Equals(n1, n2)) {
                return null;
            }

            Node<TValue> parent = Node<TValue>.ParentOf(n1, n2);
            if (parent == null) {
                return n1;
            }

            parent.next = n2.next;
            return n1;
        }

        public static Node<TValue> Last(Node<TValue> node) {
            if (node == null) {
                return null;
            }

            // Recursion depth equals the length of the chain.
            return node.next == null ? node : Node<TValue>.Last(node.next);
        }

        /// <summary>
        /// Récupère dans le lien de node le parent de child, sinon null
        /// </summary>
        public static Node<TValue> ParentOf(Node<TValue> node, Node<TValue> child) {
            while (node != null) {
                // Node does not override Equals, so this compares references.
                if (object.Equals(node.next, child)) {
                    return node;
                }

                node = node.next;
            }

            return null;
        }

        #endregion statics
    }
}
