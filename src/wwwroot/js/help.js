// Help icons: each shows its title, summary and micro text as a tooltip, and a click opens the
// full article in the drawer. Links to related articles inside the drawer open those the same way.
document.querySelectorAll('[data-help-icon]').forEach(icon => {
    const button = icon.querySelector('button');
    button.title = `${icon.dataset.helpTitle}: ${icon.dataset.helpSummary}\n${button.dataset.helpMicro}`;
});

document.addEventListener('click', async event => {
    const drawer = document.getElementById('help-drawer');
    if (event.target.closest('[data-help-close]')) {
        drawer.hidden = true;
        return;
    }

    const trigger = event.target.closest('[data-help-key]');
    if (!trigger) {
        return;
    }

    event.preventDefault();
    const response = await fetch(drawer.dataset.url + '?key=' + encodeURIComponent(trigger.dataset.helpKey));
    drawer.innerHTML = await response.text();
    drawer.hidden = false;
    drawer.scrollIntoView();
});
