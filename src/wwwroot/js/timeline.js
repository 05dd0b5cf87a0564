// Timeline drags: each drop fills the hidden fields of the page's form for that drop and shows it
// (or, for an asset dropped on another asset, submits it). A drop on the item itself is ignored.
(function () {
    function form(kind) {
        return document.querySelector('[data-drop-form="' + kind + '"]');
    }

    function show(kind, fields) {
        var target = form(kind);
        Object.keys(fields).forEach(function (name) {
            target.elements[name].value = fields[name];
        });
        target.hidden = false;
        target.scrollIntoView();
        return target;
    }

    // What may be dropped where: the dragged kind, then the kinds it may land on.
    var accepts = { scene: ['scene', 'chapter'], character: ['scene'], asset: ['scene', 'asset'], location: ['location'] };
    var dragged = null;

    document.querySelectorAll('[data-drag]').forEach(function (item) {
        item.addEventListener('dragstart', function (event) {
            dragged = { kind: item.dataset.drag, id: item.dataset.id, title: item.dataset.title || item.textContent.trim() };
            event.dataTransfer.setData('text/plain', dragged.kind + ':' + dragged.id);
        });
    });

    document.querySelectorAll('[data-drop]').forEach(function (target) {
        target.addEventListener('dragover', function (event) {
            if (dragged && accepts[dragged.kind].indexOf(target.dataset.drop) >= 0) {
                event.preventDefault();
            }
        });
        target.addEventListener('drop', function (event) {
            event.preventDefault();
            var drop = target.dataset.drop;
            var box = target.getBoundingClientRect();
            var firstHalf = event.clientX < box.left + box.width / 2;
            if (!dragged || (drop === dragged.kind && target.dataset.id === dragged.id)) {
                return;
            }

            if (dragged.kind === 'scene' && drop === 'scene') {
                show('scene-move', { SceneID: dragged.id, AnchorSceneID: target.dataset.id, TargetChapterID: '', Position: firstHalf ? 'Before' : 'After' })
                    .querySelector('[data-scene-move-summary]').textContent = 'Move "' + dragged.title + '" ' + (firstHalf ? 'before' : 'after') + ' "' + target.dataset.title + '".';
            } else if (dragged.kind === 'scene') {
                show('scene-move', { SceneID: dragged.id, AnchorSceneID: '', TargetChapterID: target.dataset.chapterId, Position: firstHalf ? '' : 'End' })
                    .querySelector('[data-scene-move-summary]').textContent = 'Move "' + dragged.title + '" to the ' + (firstHalf ? 'start' : 'end') + ' of ' + document.querySelector('th[data-chapter-id="' + target.dataset.chapterId + '"]').textContent.trim() + '.';
            } else if (dragged.kind === 'character') {
                show('character', { SceneID: target.dataset.id, CharacterID: dragged.id });
            } else if (dragged.kind === 'asset' && drop === 'scene') {
                show('asset-event', { SceneID: target.dataset.id, StoryAssetID: dragged.id, EventTitle: '' });
            } else if (dragged.kind === 'asset') {
                show('asset-dependency', { SourceAssetID: dragged.id, TargetAssetID: target.dataset.id }).submit();
            } else {
                show('location', { FromLocationID: dragged.id, ToLocationID: target.dataset.id });
            }
        });
    });

    // Bound on the document, since the layout renders the character form after this script.
    document.addEventListener('click', function (event) {
        var button = event.target.closest('[data-drag-cancel], [data-bs-dismiss]');
        if (button) {
            button.closest('form').hidden = true;
        }
    });
})();
